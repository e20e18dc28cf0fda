/*
 * Listens to GameContext flag changes and, whenever a flag named in its condition changes,
 * evaluates the condition and runs its actions if the result matches the configured trigger
 * polarity. Subscription happens in Start, so flag changes before then are not seen.
 */
using System.Collections.Generic;
using UnityEngine;

// フラグの通知を起点にして条件を評価し、成立したタイミングでアクションを実行するランナー
public class FlagTriggerRunner : MonoBehaviour
{
    [Header("発火条件（VisibilityController と同じ書式）")]
    public VisibilityCondition condition = new VisibilityCondition();

    [Tooltip("true=条件成立で発火 / false=条件不成立で発火")]
    public bool triggerWhenConditionMet = true;

    [Tooltip("一度だけ発火する（false なら条件成立のたびに発火）")]
    public bool onlyOnce = true;

    [Header("実行するアクション")]
    public List<GameActionBase> actions = new List<GameActionBase>();

    private bool _fired;

    private void Start()
    {
        var gameCtx = GameContext.Instance;
        if (gameCtx == null)
        {
            Debug.LogWarning("[FlagTriggerRunner] GameContext が見つかりません");
            return;
        }
        gameCtx.OnFlagChanged += OnFlagChanged;
    }

    private void OnDestroy()
    {
        if (GameContext.Instance != null)
            GameContext.Instance.OnFlagChanged -= OnFlagChanged;
    }

    private void OnFlagChanged(GameFlag flag)
    {
        // このスクリプトが参照するフラグのみを対象にする
        if (!condition.flagIds.Contains(flag)) return;
        Evaluate();
    }

    private void Evaluate()
    {
        var gameCtx = GameContext.Instance;
        if (gameCtx == null) return;

        bool met = condition.Evaluate(gameCtx);
        // With triggerWhenConditionMet false, actions run when the condition evaluates false.
        if (met != triggerWhenConditionMet) return;
        // With onlyOnce off, every relevant flag change that yields the matching result fires
        // again, even if the result did not change.
        if (onlyOnce && _fired) return;

        _fired = true;
        foreach (var action in actions)
        {
            if (action == null) continue;
            action.Execute(gameCtx);
        }
    }

    // 外部から呼ぶリセット口
    public void ResetTrigger() => _fired = false;
}
