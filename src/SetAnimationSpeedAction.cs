using UnityEngine;

/// <summary>
/// 指定したオブジェクトのアニメーション再生速度を設定する
/// </summary>
public class SetAnimationSpeedAction : GameActionBase
{
    public string targetObjectId;
    public float speed = 1f;

    public override void Execute(GameContext context)
    {
        GameObjectController target = context.GetObject(targetObjectId);

        // An unknown id does nothing here; GetObject has already logged a warning.
        if (target == null) return;

        target.SetAnimationSpeed(speed);
    }
}
