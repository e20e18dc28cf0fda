/*
 * Calls ResetContribution on each assigned ChangeStatusAction, skipping null entries; an empty
 * list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定した ChangeStatusAction の “累積貢献量” をゼロにリセットする。
/// </summary>
public class ResetChangeStatusContributionAction : GameActionBase
{
    [Tooltip("累積貢献量をリセットする対象（複数可）")]
    public List<ChangeStatusAction> targets = new List<ChangeStatusAction>();

    public override void Execute(GameContext context)
    {
        foreach (var t in targets)
        {
            if (t != null)
                t.ResetContribution();
        }
    }
}
