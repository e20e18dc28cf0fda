/*
 * Adds a fixed amount to a named status through the StatusBarManager singleton, optionally capping
 * how far this action may push that status in total. The running total lives in _contributed, and
 * ResetContribution zeroes it and sets _resetDuringAdd. Because Execute clears that flag before
 * AddValue and checks it afterwards, a reset that happens while AddValue runs keeps the amount
 * just applied from being counted.
 */
using UnityEngine;

/// <summary>
/// 指定したステータスを変化させる GameAction。
/// </summary>
public class ChangeStatusAction : GameActionBase
{
    [Tooltip("StatusBarManager に登録されている statusId")]
    public string statusId;

    [Tooltip("1回の実行で増やす量（負の値で減算）")]
    public float amount = 5f;

    [Tooltip("このアクションがそのステータスに与えてよい累積量の上限（絶対値）。0以下なら制限なし")]
    public float contributionLimit = 0f;

    private float _contributed;
    private bool _resetDuringAdd;

    public override void Execute(GameContext context)
    {
        if (StatusBarManager.Instance == null)
        {
            Debug.LogWarning("[ChangeStatusAction] StatusBarManager が見つかりません");
            return;
        }

        var amt = amount;
        if (contributionLimit > 0f)
        {
            if (amt > 0f)
            {
                var remaining = contributionLimit - _contributed;
                if (remaining <= 0f) return;
                // With limit 10 and _contributed 8, remaining is 2, so an amount of 5 is cut to 2
                // and later positive calls do nothing.
                amt = Mathf.Min(amt, remaining);
            }
            else if (amt < 0f)
            {
                // Negative amounts use the same counter mirrored: with limit 10 and _contributed
                // -7, remaining is 3, so -5 becomes -3.
                var remaining = contributionLimit - (-_contributed);
                if (remaining <= 0f) return;
                amt = -Mathf.Min(-amt, remaining);
            }
            else
            {
                // A zero amount with a limit set skips the call entirely.
                return;
            }
        }

        _resetDuringAdd = false;
        var applied = StatusBarManager.Instance.AddValue(statusId, amt);
        // 最大到達でリセットされた場合は加算しない
        if (_resetDuringAdd) return;
        // Counts what AddValue reports as applied, not the requested amount.
        _contributed += applied;
    }

    public void ResetContribution()
    {
        _contributed = 0f;
        _resetDuringAdd = true;
    }
}
