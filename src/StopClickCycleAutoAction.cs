/*
 * Calls StopAuto(true) on each assigned ClickCycleImageAction, skipping null entries.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定した ClickCycleImageAction のオートを止める
/// </summary>
public class StopClickCycleAutoAction : GameActionBase
{
    [Tooltip("オートを止める対象（複数可）")]
    public List<ClickCycleImageAction> targets = new List<ClickCycleImageAction>();

    public override void Execute(GameContext context)
    {
        foreach (var t in targets)
        {
            if (t != null)
                t.StopAuto(true);
        }
    }
}
