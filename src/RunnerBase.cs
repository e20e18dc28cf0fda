/*
 * Shared base for input runners: subclasses call RaiseExecuted after their actions, and a public
 * flag records whether input is blocked.
 */
using System;
using UnityEngine;

// 入力ランナー共通の基底クラス
public abstract class RunnerBase : MonoBehaviour
{
    // アクションが実行されたときに通知する
    public event Action Executed;
    protected void RaiseExecuted() => Executed?.Invoke();

    // 入力がブロックされているかどうか
    public bool IsInputBlocked { get; private set; }

    public void SetInputBlocked(bool blocked) => IsInputBlocked = blocked;
}
