/*
 * Deactivates every object in hide, then activates every object in show, skipping null entries.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定したオブジェクトを非表示にしてから、別の指定オブジェクトを表示する
/// </summary>
public class SwitchLayerAction : GameActionBase
{
    [Tooltip("表示にするオブジェクト（SetActive true）")]
    public List<GameObject> show = new List<GameObject>();

    [Tooltip("非表示にするオブジェクト（SetActive false）")]
    public List<GameObject> hide = new List<GameObject>();

    public override void Execute(GameContext context)
    {
        // Hiding runs first, so an object listed in both lists ends up active.
        foreach (var go in hide)
        {
            if (go != null)
                go.SetActive(false);
        }

        foreach (var go in show)
        {
            if (go != null)
                go.SetActive(true);
        }
    }
}
