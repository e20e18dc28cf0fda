/*
 * Deactivates the children of each listed parent without touching the parents themselves. By
 * default only direct children are affected; with recursive set, every descendant is.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 指定した親オブジェクトの子要素をすべて非表示にする GameAction。
/// Inspectorで非表示にしたい親を複数指定できる。
/// childCount が 0 でも問題なく動く。recursive=true で孫以降も含めて全て非表示。
/// </summary>
public class HideChildrenAction : GameActionBase
{
    [Tooltip("子要素を非表示にしたい親オブジェクト(複数可)")]
    public List<Transform> parents = new List<Transform>();

    [Tooltip("孫以降も含めて全て非表示にする")]
    public bool recursive = false;

    public override void Execute(GameContext context)
    {
        foreach (var parent in parents)
        {
            if (parent == null) continue;

            if (recursive)
            {
                // Passing true includes inactive descendants, and the result also contains the
                // parent itself, which is skipped.
                foreach (var t in parent.GetComponentsInChildren<Transform>(true))
                {
                    if (t == parent) continue;
                    t.gameObject.SetActive(false);
                }
            }
            else
            {
                // Deactivating a child leaves it in the hierarchy, so indexing up to childCount
                // stays valid.
                for (int i = 0; i < parent.childCount; i++)
                {
                    parent.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
