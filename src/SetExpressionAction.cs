/*
 * Holds five lists of face parts and passes all of them to ExpressionManager.Apply. At run time
 * that is the singleton; for scene preview it is whichever manager is passed in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定した差分（目・口・眉・頬・その他）のみ表示に切り替える。
/// Execute では ExpressionManager.Instance に適用し、
/// PreviewInScene では渡された ExpressionManager に適用する。
/// </summary>
public class SetExpressionAction : GameActionBase
{
    public List<GameObject> eyes = new List<GameObject>();
    public List<GameObject> mouths = new List<GameObject>();
    public List<GameObject> eyebrows = new List<GameObject>();
    public List<GameObject> cheeks = new List<GameObject>();
    public List<GameObject> others = new List<GameObject>();

    public override void Execute(GameContext context)
    {
        if (ExpressionManager.Instance == null)
        {
            Debug.LogWarning("[SetExpressionAction] ExpressionManager が見つかりません");
            return;
        }
        ExpressionManager.Instance.Apply(eyes, mouths, eyebrows, cheeks, others);
    }

    // シーン上での確認用に、渡された manager へこのアクションの差分を適用する
    public void PreviewInScene(ExpressionManager manager)
    {
        // A null manager is ignored silently, whereas Execute logs a warning when the singleton is
        // missing.
        if (manager == null) return;
        manager.Apply(eyes, mouths, eyebrows, cheeks, others);
    }
}
