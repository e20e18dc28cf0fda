/*
 * Evaluates a list of flags against a GameContext. And requires every flag to match
 * flagShouldBeSet, while Or requires at least one match. A null or empty list counts as satisfied,
 * and so does any condition type not handled in the switch.
 */
using System.Collections.Generic;

/// <summary>
/// 1つの条件（フラグの並び ＋ その組み合わせ方）
/// </summary>
[System.Serializable]
public class VisibilityCondition
{
    public ConditionType conditionType;
    public List<GameFlag> flagIds = new List<GameFlag>();
    /// <summary>
    /// Setting this to false inverts the test for each flag, so And then means none of the flags is
    /// set.
    /// </summary>
    public bool flagShouldBeSet = true;

    public bool Evaluate(GameContext context)
    {
        if (flagIds == null || flagIds.Count == 0) return true;

        switch (conditionType)
        {
            case ConditionType.And:
                foreach (var flag in flagIds)
                {
                    if (flagShouldBeSet != context.HasFlag(flag))
                        return false;
                }
                return true;

            case ConditionType.Or:
                foreach (var flag in flagIds)
                {
                    if (flagShouldBeSet == context.HasFlag(flag))
                        return true;
                }
                return false;
        }

        return true;
    }
}
