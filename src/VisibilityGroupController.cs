/*
 * Turns each entry's target on or off from flag conditions held in GameContext. Start subscribes
 * to OnFlagChanged and evaluates every entry once; after that, only entries whose show or hide
 * list contains the changed flag are re-evaluated. Evaluate gives a matching non-empty hide
 * condition priority, uses showConditionEmptyMeansAlways when the show list is empty, and
 * otherwise uses the show result. Deferred hides are tracked per entry, so any newer evaluation
 * cancels the pending one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 表示条件・非表示条件でオブジェクトの表示/非表示を管理するコンポーネント
/// 対象ごとに「表示条件(showCondition)」と任意の「非表示条件(hideCondition)」を持つ。
/// 非表示条件の方が優先（条件に当てはまれば、表示条件を満たしていても非表示になる）
/// GameContext.OnFlagChanged を購読して自動で更新するので、
/// ステータスゲージなど毎フレーム変わる値での管理には向かない（→別コンポーネントで）
/// </summary>
public class VisibilityGroupController : MonoBehaviour
{
    [System.Serializable]
    public class Entry
    {
        [Tooltip("表示/非表示を切り替える対象")]
        public GameObject target;

        [Header("表示条件")]
        [Tooltip("この条件が成立すると『表示したい』状態になる")]
        public VisibilityCondition showCondition = new VisibilityCondition();

        [Tooltip("表示条件のフラグが空のときの扱い。true=常に表示したい / false=常に非表示")]
        public bool showConditionEmptyMeansAlways = true;

        [Header("非表示条件(こちらが優先)")]
        [Tooltip("この条件が成立すると強制的に非表示になる。表示条件より優先される")]
        public VisibilityCondition hideCondition = new VisibilityCondition();

        [Header("その他")]
        [Tooltip("非表示にするときだけ1フレーム遅らせる。クリックしたボタンの親(＝自分の親)を消す場合に必須(クリック処理の後で消すため)")]
        public bool deferDeactivate;
    }

    [Header("管理するオブジェクト一覧")]
    public List<Entry> entries = new List<Entry>();

    // 保留中の遅延非表示（エントリごと）
    private readonly Dictionary<Entry, Coroutine> _pendingDeactivate = new Dictionary<Entry, Coroutine>();

    void Start()
    {
        var context = GameContext.Instance;
        // Without a context nothing subscribes, and targets keep their scene state until
        // RefreshAll runs while a context is present.
        if (context == null) { Debug.LogWarning("[VisibilityGroupController] GameContext が見つかりません"); return; }

        context.OnFlagChanged += OnFlagChanged;
        EvaluateAll(context);
    }

    void OnDestroy()
    {
        // Unsubscribing stops the context from calling back into this component after it is
        // destroyed.
        if (GameContext.Instance != null)
            GameContext.Instance.OnFlagChanged -= OnFlagChanged;
    }

    void OnFlagChanged(GameFlag flag)
    {
        var context = GameContext.Instance;
        foreach (var entry in entries)
        {
            // Null entries are skipped here, and Evaluate also ignores entries that have no
            // target.
            if (entry == null) continue;
            // 表示条件・非表示条件のどちらかにこのフラグが含まれるエントリだけ再評価
            bool inShow = entry.showCondition != null
                          && entry.showCondition.flagIds != null
                          && entry.showCondition.flagIds.Contains(flag);
            bool inHide = entry.hideCondition != null
                          && entry.hideCondition.flagIds != null
                          && entry.hideCondition.flagIds.Contains(flag);
            if (inShow || inHide) Evaluate(entry, context);
        }
    }

    void EvaluateAll(GameContext context)
    {
        foreach (var entry in entries) Evaluate(entry, context);
    }

    void Evaluate(Entry entry, GameContext context)
    {
        if (entry == null || entry.target == null) return;

        // 非表示条件が成立したら強制的に非表示に（優先）
        bool shouldShow;
        // The non-empty check matters because VisibilityCondition.Evaluate returns true for an
        // empty list; without it, an empty hide condition would hide every target.
        if (entry.hideCondition != null
            && entry.hideCondition.flagIds != null
            && entry.hideCondition.flagIds.Count > 0
            && entry.hideCondition.Evaluate(context))
        {
            shouldShow = false;
        }
        else if (entry.showCondition == null
                 || entry.showCondition.flagIds == null
                 || entry.showCondition.flagIds.Count == 0)
        {
            // Handled here rather than in Evaluate, which would treat an empty list as true, so
            // that false can mean never shown.
            shouldShow = entry.showConditionEmptyMeansAlways;
        }
        else
        {
            shouldShow = entry.showCondition.Evaluate(context);
        }

        // 新しい評価が優先なので、保留中の遅延非表示は取り消す
        if (_pendingDeactivate.TryGetValue(entry, out var pending))
        {
            // Cancelling means a show that arrives in the same frame as a deferred hide wins.
            StopCoroutine(pending);
            _pendingDeactivate.Remove(entry);
        }

        // クリックを処理している最中に消すと（親）ボタンが消えて止まることがあるため、
        // 非表示の時だけ1フレーム遅らせる（表示する場合はそのまま）
        if (!shouldShow && entry.deferDeactivate)
        {
            // The target stays active for the rest of this frame; the hide is only recorded as
            // pending.
            _pendingDeactivate[entry] = StartCoroutine(DeactivateNextFrame(entry.target));
            return;
        }

        entry.target.SetActive(shouldShow);
    }

    IEnumerator DeactivateNextFrame(GameObject target)
    {
        yield return null; // 1フレーム待つ
        // The target may have been destroyed during the frame, and Unity's == operator reports a
        // destroyed object as null.
        if (target != null) target.SetActive(false);
    }

    /// <summary>
    /// （手動で即時再評価したい時用）
    /// </summary>
    public void RefreshAll()
    {
        // Runs the same full pass as Start but does not subscribe to flag changes.
        if (GameContext.Instance != null)
            EvaluateAll(GameContext.Instance);
    }
}
