/*
 * Finds every ClickCycleImageAction and RandomOnomatopoeiaAction in the scene, optionally
 * including inactive ones, and calls StopAuto(true) on each. Then it turns every AutoToggleManager
 * toggle off.
 */
using UnityEngine;

/// <summary>
/// シーン中の ClickCycleImageAction と RandomOnomatopoeiaAction のオートを全て止め、
/// AutoToggleManager のトグルも全てオフにする
/// </summary>
public class StopAllAutoAction : GameActionBase
{
    public bool includeInactive = true;

    public override void Execute(GameContext context)
    {
        FindObjectsInactive inactive = includeInactive ? FindObjectsInactive.Include : FindObjectsInactive.Exclude;

        foreach (var cycle in Object.FindObjectsByType<ClickCycleImageAction>(inactive, FindObjectsSortMode.None))
        {
            if (cycle != null)
                cycle.StopAuto(true);
        }

        // With true, each RandomOnomatopoeiaAction ignores its toggle coming back on until it is
        // executed again.
        foreach (var onomatopoeia in Object.FindObjectsByType<RandomOnomatopoeiaAction>(inactive, FindObjectsSortMode.None))
        {
            if (onomatopoeia != null)
                onomatopoeia.StopAuto(true);
        }

        // Auto is stopped before the toggles go off, so turning the toggles off only repeats a
        // stop on objects that are already idle.
        if (AutoToggleManager.Instance != null)
            AutoToggleManager.Instance.TurnAllOff();
    }
}
