/*
 * Switches the facial parts of one character: for each of five categories, Apply turns on exactly
 * the listed parts and turns off every other part registered in that category. A single instance
 * is kept, and duplicates destroy their own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExpressionManager : MonoBehaviour
{
    public static ExpressionManager Instance { get; private set; }

    // カテゴリ別オブジェクト参照（Inspector で設定）
    [Header("目パーツ一覧")]
    public List<GameObject> eyes      = new List<GameObject>();

    [Header("口パーツ一覧")]
    public List<GameObject> mouths    = new List<GameObject>();

    [Header("眉パーツ一覧")]
    public List<GameObject> eyebrows  = new List<GameObject>();

    [Header("頬パーツ一覧")]
    public List<GameObject> cheeks    = new List<GameObject>();

    [Header("その他パーツ一覧(汗・涙・記号など)")]
    public List<GameObject> others    = new List<GameObject>();

    // ---- Unity ライフサイクル ----

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// 表情を一括適用する（各カテゴリのリストは登録順は問わない）
    /// </summary>
    /// <param name="activeEyes">有効にする目オブジェクトのリスト</param>
    /// <param name="activeMouths">有効にする口オブジェクトのリスト</param>
    public void Apply(List<GameObject> activeEyes, List<GameObject> activeMouths, List<GameObject> activeEyebrows, List<GameObject> activeCheeks, List<GameObject> activeOthers)
    {
        ApplyCategory(eyes,     activeEyes);
        ApplyCategory(mouths,   activeMouths);
        ApplyCategory(eyebrows, activeEyebrows);
        ApplyCategory(cheeks,   activeCheeks);
        ApplyCategory(others,   activeOthers);
    }

    // ---- プライベート ----

    private void ApplyCategory(List<GameObject> all, List<GameObject> active)
    {
        if (all == null) return;

        // Contains scans the active list for each part, so cost grows with the product of the two
        // list sizes.
        foreach (var obj in all)
        {
            if (obj == null) continue;
            // Example: eyes [A, B, C] with activeEyes [B] leaves only B active; a null active list
            // turns the whole category off, and active parts not registered here are ignored.
            bool isActive = active != null && active.Contains(obj);
            obj.SetActive(isActive);
        }
    }
}
