/*
 * Inspector record that pairs a status ID with its slider, starting value and upper limit, plus
 * the timed actions to run when the value first reaches that limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspectorで設定する1つ分のステータスバーエントリ
/// StatusBarManager.entries に並べて使う
/// </summary>
[System.Serializable]
public class StatusBarEntry
{
    public string statusId;
    public Slider slider;
    public float initialValue;
    public float maxValue = 100f;

    [Tooltip("ステータスがMaxに到達した瞬間に順番に実行するアクション群（個別に待ち時間を設定可能）")]
    public List<TimedAction> onMaxActions = new List<TimedAction>();
}
