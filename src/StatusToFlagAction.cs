/*
 * Reads a status value from StatusBarManager and compares it with threshold using the chosen
 * operator. If the comparison holds, operation is applied to flag; otherwise elseOperation is
 * applied to the same flag, but only if enabled. A missing manager or an unregistered statusId
 * logs a warning and changes no flag.
 */
using UnityEngine;

/// <summary>
/// ステータス値としきい値を比較し、結果に応じてフラグを操作する
/// </summary>
public class StatusToFlagAction : GameActionBase
{
    [Header("監視するステータス")]
    public string statusId;

    [Header("比較条件")]
    public CompareOperator compareOperator = CompareOperator.GreaterThanOrEqual;
    public float threshold;

    [Header("条件を満たしたときのフラグ操作")]
    public GameFlag flag;
    public FlagOperation operation;

    [Header("条件を満たさなかったときのフラグ操作（任意）")]
    public bool useElseOperation;
    /// <summary>
    /// Used only when useElseOperation is true. The Unset default clears the flag that the success
    /// branch would set.
    /// </summary>
    public FlagOperation elseOperation = FlagOperation.Unset;

    public override void Execute(GameContext context)
    {
        if (StatusBarManager.Instance == null)
        {
            Debug.LogWarning("[StatusToFlagAction] StatusBarManager が見つかりません");
            return;
        }

        if (!StatusBarManager.Instance.TryGetValue(statusId, out float value))
        {
            Debug.LogWarning($"[StatusToFlagAction] statusId '{statusId}' が未登録です");
            return;
        }

        // For example, with GreaterThanOrEqual and a threshold of 50, a value of 50 applies
        // operation, while 49.9 applies elseOperation if it is enabled.
        if (Evaluate(value))
        {
            ApplyFlagOperation(context, operation);
            Debug.Log($"[StatusToFlagAction] 条件成立: {statusId}({value}) {compareOperator} {threshold} → {operation} {flag}");
            return;
        }

        if (useElseOperation)
        {
            ApplyFlagOperation(context, elseOperation);
            Debug.Log($"[StatusToFlagAction] 条件不成立: {statusId}({value}) → {elseOperation} {flag}");
        }
    }

    private bool Evaluate(float value)
    {
        switch (compareOperator)
        {
            case CompareOperator.GreaterThan:
                return value > threshold;
            case CompareOperator.GreaterThanOrEqual:
                return value >= threshold;
            case CompareOperator.LessThan:
                return value < threshold;
            case CompareOperator.LessThanOrEqual:
                return value <= threshold;
            case CompareOperator.Equal:
                // Approximately tolerates float rounding, so a computed value like 0.1+0.2 still
                // equals a threshold of 0.3.
                return Mathf.Approximately(value, threshold);
            default:
                // An unrecognised operator counts as not met, so it falls through to the else
                // branch.
                return false;
        }
    }

    private void ApplyFlagOperation(GameContext context, FlagOperation op)
    {
        // Same mapping as SetFlagAction; operation values other than these three leave the flag
        // unchanged.
        switch (op)
        {
            case FlagOperation.Set:
                context.SetFlag(flag);
                break;

            case FlagOperation.Unset:
                context.UnsetFlag(flag);
                break;

            case FlagOperation.Toggle:
                context.ToggleFlag(flag);
                break;
        }
    }
}
