/*
 * Keeps one float value per status ID, clamped to 0..maxValue, and mirrors it onto that entry's
 * slider. Awake builds the ID map and initial values from the serialized entries. SetValue and
 * AddValue then clamp, store, refresh the slider and check whether the value has just reached the
 * maximum. On that crossing a coroutine resets the contribution of every ChangeStatusAction with
 * the same ID, then runs the entry's timed actions in order without blocking the caller. The
 * setters log and ignore unknown IDs, and GetValue reads them as 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステータスバーを一元管理するマネージャー
/// StatusBarId でスライダーと上限値を対応づけ、値の取得・設定を行う
/// </summary>
public class StatusBarManager : MonoBehaviour
{
    [Header("ステータスバー一覧")]
    [SerializeField] List<StatusBarEntry> entries;

    public static StatusBarManager Instance { get; private set; }

    /// <summary>
    /// Both dictionaries hold exactly the IDs accepted in Awake; entries with an empty or repeated
    /// ID get no key.
    /// </summary>
    readonly Dictionary<string, StatusBarEntry> _entryMap = new Dictionary<string, StatusBarEntry>();
    readonly Dictionary<string, float> _values = new Dictionary<string, float>();

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        foreach (var entry in entries)
        {
            if (string.IsNullOrEmpty(entry.statusId)) continue;

            // The first entry with a given ID wins; later duplicates are only logged.
            if (_entryMap.ContainsKey(entry.statusId))
            {
                Debug.LogWarning($"[StatusBarManager] statusId '{entry.statusId}' が重複しています");
                continue;
            }

            _entryMap[entry.statusId] = entry;
            // An initialValue of 150 with maxValue 100 starts at 100, and starting at the max does
            // not run the on-max actions because no trigger check happens here.
            _values[entry.statusId]   = Mathf.Clamp(entry.initialValue, 0f, entry.maxValue);
        }

        // ゲーム開始時に各スライダーへ初期値を反映
        foreach (var statusId in _values.Keys)
        {
            ApplyToSlider(statusId);
        }
    }

    /// <summary>
    /// 指定IDの現在値を取得
    /// </summary>
    public float GetValue(string statusId)
    {
        // Returns 0 for unknown IDs, which looks the same as a real zero; use TryGetValue to tell
        // them apart.
        return _values.TryGetValue(statusId, out float v) ? v : 0f;
    }

    /// <summary>
    /// 指定IDの現在値を取得（未登録なら false）
    /// </summary>
    public bool TryGetValue(string statusId, out float value)
    {
        return _values.TryGetValue(statusId, out value);
    }

    /// <summary>
    /// 指定IDの上限値を取得
    /// </summary>
    public float GetMaxValue(string statusId)
    {
        // The 100 fallback for unknown IDs matches the StatusBarEntry default.
        return _entryMap.TryGetValue(statusId, out var e) ? e.maxValue : 100f;
    }

    /// <summary>
    /// 指定IDの値を直接設定 & スライダーに反映
    /// </summary>
    public void SetValue(string statusId, float value)
    {
        if (!_entryMap.TryGetValue(statusId, out var entry))
        {
            Debug.LogWarning($"[StatusBarManager] statusId '{statusId}' が見つかりません");
            return;
        }

        // Indexing cannot miss here because every ID in _entryMap was also added to _values in
        // Awake.
        float before = _values[statusId];
        float clamped = Mathf.Clamp(value, 0f, entry.maxValue);
        _values[statusId] = clamped;
        ApplyToSlider(statusId);
        TriggerMaxActionsIfReached(entry, before, clamped);
    }

    /// <summary>
    /// 指定IDの値を加算
    /// </summary>
    public float AddValue(string statusId, float delta)
    {
        if (!_entryMap.TryGetValue(statusId, out var entry))
        {
            Debug.LogWarning($"[StatusBarManager] statusId '{statusId}' が見つかりません");
            return 0f;
        }

        float before = _values[statusId];
        // With maxValue 100, before 95 and delta 10, the stored value is 100 and the method
        // returns 5, not 10; a negative delta returns a negative amount.
        float clamped = Mathf.Clamp(before + delta, 0f, entry.maxValue);
        _values[statusId] = clamped;
        ApplyToSlider(statusId);
        TriggerMaxActionsIfReached(entry, before, clamped);
        return clamped - before; // 実際に増えた量を返す
    }

    // ---- Max到達アクション ----

    /// <summary>
    /// 「Maxに達する前」から「Maxに達した」へ変化した瞬間に発動する。
    /// 反映アクション自体は同期で進み、到達アクションだけ非同期で並行に実行する（反映を止めない）。
    /// </summary>
    void TriggerMaxActionsIfReached(StatusBarEntry entry, float before, float after)
    {
        // Fires only on the transition: 95 to 100 runs the actions, 100 to 100 does not, and
        // dropping below the max and climbing back fires them again.
        if (before >= entry.maxValue) return;  // すでにMax到達済み
        if (after < entry.maxValue) return;    // まだ足りない
        if (entry.onMaxActions == null || entry.onMaxActions.Count == 0) return;

        // Run as a coroutine on this manager so that the caller returns immediately.
        StartCoroutine(RunMaxActions(entry));
    }

    IEnumerator RunMaxActions(StatusBarEntry entry)
    {
        // Looked up once, so every action in this run receives the same context.
        var ctx = GameContext.Instance;

        // 同じチュートリアルを繰り返しても混ざらないよう、今回の貢献度をクリアしてから発動
        ResetContributionsFor(entry.statusId);

        for (int i = 0; i < entry.onMaxActions.Count; i++)
        {
            var timed = entry.onMaxActions[i];
            if (timed == null || timed.action == null) continue;

            // Each action runs synchronously before any wait, and a waitAfter of 0 or less runs
            // the next one in the same frame.
            timed.action.Execute(ctx);

            // 次のアクションまで、このアクションに設定した時間だけ待つ（最後は不要）
            if (timed.waitAfter > 0f && i < entry.onMaxActions.Count - 1)
                yield return new WaitForSeconds(timed.waitAfter);
        }
    }

    /// <summary>
    /// シーン上のステータス加算アクションのうち、指定IDのものの貢献度を一括クリアする
    /// </summary>
    void ResetContributionsFor(string statusId)
    {
        // Includes inactive objects, so actions on disabled objects are reset too; the whole scene
        // is scanned each time a max is reached.
        var actions = FindObjectsByType<ChangeStatusAction>(
            FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var a in actions)
        {
            if (a == null) continue;
            if (a.statusId != statusId) continue;
            a.ResetContribution();
        }
    }

    /// <summary>
    /// スライダーのmin/max/valueを現在の値で更新
    /// </summary>
    void ApplyToSlider(string statusId)
    {
        if (!_entryMap.TryGetValue(statusId, out var entry)) return;
        if (entry.slider == null) return;

        // The range is rewritten on every update, which replaces any range set on the slider in
        // the Inspector.
        entry.slider.minValue = 0f;
        entry.slider.maxValue = entry.maxValue;
        entry.slider.value    = _values[statusId];
    }

    /// <summary>
    /// スライダー本体の表示/非表示を切り替える（Barオブジェクトごと ＝ 枠・値)
    /// </summary>
    public void SetVisible(string statusId, bool visible)
    {
        if (!_entryMap.TryGetValue(statusId, out StatusBarEntry entry)) return;
        // Only the slider's GameObject is toggled; SetValue and AddValue keep updating the value
        // while it is hidden.
        if (entry.slider != null)
            entry.slider.gameObject.SetActive(visible);
    }
}
