/*
 * Pairs one action with the seconds StatusBarManager waits after running it before the next action
 * in the list.
 */
using System;
using UnityEngine;

/// <summary>
/// 到達アクション用：1つのアクションと、そのあと次の動作まで待つ時間。
/// StatusBarEntry.onMaxActions に並べると上から順番に実行される。
/// </summary>
[Serializable]
public class TimedAction
{
    public GameActionBase action;
    [Tooltip("このアクションを実行したあと、次のアクションまで待つ秒数")]
    public float waitAfter = 0f;
}
