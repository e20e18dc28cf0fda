/*
 * Sets a StatusBarManager status to half of its maximum value.
 */
using UnityEngine;

/// <summary>
/// StatusBarManager に登録されたステータスを最大値の半分に設定する
/// </summary>
public class SetStatusToHalfAction : GameActionBase
{
    [Tooltip("StatusBarManager に登録されている statusId")]
    public string statusId;

    public override void Execute(GameContext context)
    {
        if (StatusBarManager.Instance == null)
        {
            Debug.LogWarning("[SetStatusToHalfAction] StatusBarManager が見つかりません");
            return;
        }

        float max = StatusBarManager.Instance.GetMaxValue(statusId);
        // For example, a maximum of 100 makes the value 50. What happens with an unregistered
        // statusId depends on StatusBarManager.
        StatusBarManager.Instance.SetValue(statusId, max * 0.5f);
    }
}
