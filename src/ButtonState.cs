/*
 * Tracks whether a button has been used and whether any of three locks is on: sequence playback,
 * conversation playback or a debug disable. Apply shows that state on screen. Being used dims the
 * label's alpha, and any lock turns off raycasts on the CanvasGroup and disables the Collider2D.
 * Start subscribes to Executed on every RunnerBase on the same GameObject and to OnPlayingChanged
 * on the SequenceManager and ConversationPlayer singletons. Each handler sets one flag and then
 * calls Apply. ResetUsed clears only the used flag, and the locks are kept.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// ボタンの状態表現。
/// - 使用済み（このボタンのランナーが一度でも実行された）ならラベルを薄くする
/// - act／会話の再生中（SequenceManager/ConversationPlayer の OnPlayingChanged）、
///   またはデバッグ無効化中は押せなくする
/// - 対象テキストの色＋コライダー＆CanvasGroup（押下可否）
/// </summary>
[DisallowMultipleComponent]
public class ButtonState : MonoBehaviour
{
    [Header("色を変える対象テキスト（このボタンのラベル TMP をアサイン）")]
    [SerializeField] private TMP_Text targetText;

    [Header("使用済みの色（元の色に掛けるアルファ倍率）")]
    [Range(0f, 1f)]
    public float usedAlpha = 0.6f;

    /// <summary>
    /// Captured once in CacheRefs, and Apply always starts from it, so repeated Apply calls never
    /// compound the dimming. Any label colour set elsewhere after caching is overwritten by the
    /// next Apply.
    /// </summary>
    private Color _baseColor = Color.white;
    private CanvasGroup _canvasGroup;
    private Collider2D _collider2D;

    private bool _used;

    private bool _locked;                // SequenceManager 再生状態に追従
    private bool _conversationLocked;    // ConversationPlayer 再生状態に追従
    private bool _debugDisabled;         // デバッグ: ボタン無効化

    /// <summary>
    /// Ensures the component lookups, and the possible AddComponent, happen only once, whether
    /// CacheRefs is reached first from Awake or from a debug command.
    /// </summary>
    private bool _cached;

    /// <summary>このボタンのランナーが一度でも実行されたか</summary>
    public bool IsUsed => _used;

    /// <summary>
    /// このボタンのランナーが初めて実行されたとき（未使用→使用済み）
    /// </summary>
    public event Action Used;

    /// <summary>いずれかのロックが掛かっていて押せないか</summary>
    private bool IsLocked => _locked || _conversationLocked || _debugDisabled;

    private void Awake()
    {
        // コライダー/CanvasGroup の参照を前倒しでキャッシュ
        CacheRefs();
    }

    private void Start()
    {
        if (targetText == null)
            Debug.LogWarning($"[ButtonState] targetText が未アサインです: {name}");

        // このボタンのアクション群の実行を捕まえる
        foreach (var runner in GetComponents<RunnerBase>())
            runner.Executed += OnRunnerExecuted;

        var seq = SequenceManager.Instance;
        if (seq != null)
        {
            seq.OnPlayingChanged += OnPlayingChanged;
            // Seeding the flag from IsPlaying covers playback that was already running when this
            // button started, since no change event will arrive for it.
            _locked = seq.IsPlaying;
        }

        var convo = ConversationPlayer.Instance;
        if (convo != null)
        {
            convo.OnPlayingChanged += OnConversationPlayingChanged;
            _conversationLocked = convo.IsPlaying;
        }

        Apply();
    }

    private void OnDestroy()
    {
        foreach (var runner in GetComponents<RunnerBase>())
            runner.Executed -= OnRunnerExecuted;

        if (SequenceManager.Instance != null)
            SequenceManager.Instance.OnPlayingChanged -= OnPlayingChanged;

        if (ConversationPlayer.Instance != null)
            ConversationPlayer.Instance.OnPlayingChanged -= OnConversationPlayingChanged;
    }

    private void CacheRefs()
    {
        if (_cached) return;
        _cached = true;

        _collider2D = GetComponent<Collider2D>();
        // UI ボタン（root に Button/Image がある）のときだけ CanvasGroup で制御対象に含める
        if (GetComponent<Image>() != null || GetComponent<Button>() != null
            || GetComponent<CanvasGroup>() != null)
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            // A CanvasGroup is only added in play mode, so a debug command run in the editor adds
            // no component. In that case only the collider is toggled.
            if (_canvasGroup == null && Application.isPlaying)
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        if (targetText != null)
            _baseColor = targetText.color;
    }

    // ランナーが実行された
    private void OnRunnerExecuted()
    {
        // Used fires only on the change from unused to used. After ResetUsed it can fire again.
        if (!_used)
        {
            _used = true;
            Used?.Invoke();
        }
        Apply();
    }

    // act の再生開始/終了に追従
    private void OnPlayingChanged(bool isPlaying)
    {
        _locked = isPlaying;
        Apply();
    }

    // conversation の再生開始/終了にも追従
    private void OnConversationPlayingChanged(bool isPlaying)
    {
        _conversationLocked = isPlaying;
        Apply();
    }

    private void Apply()
    {
        bool locked = IsLocked;

        if (targetText != null)
        {
            Color c = _baseColor;
            // Only alpha changes; RGB stays as cached. An unused button gets the full base colour
            // back.
            if (_used) c.a = _baseColor.a * usedAlpha;
            targetText.color = c;
        }

        // 再生中・デバッグ無効化中は押下可否を持つ CanvasGroup/Collider2D をまとめて止める
        if (_canvasGroup != null)
            _canvasGroup.blocksRaycasts = !locked;
        // Disabling the collider blocks physics-based clicks, while blocksRaycasts covers UI
        // clicks on this element and its children.
        if (_collider2D != null)
            _collider2D.enabled = !locked;
    }

    /// <summary>
    /// 使用済みフラグをリセットし、見た目を未使用の状態に戻す
    /// </summary>
    public void ResetUsed()
    {
        _used = false;
        Apply();
    }

    // ===== デバッグ: ボタン無効化 =====

    [ContextMenu("Debug: ボタンを無効にする")]
    private void DebugDisable()
    {
        // Each debug command calls CacheRefs itself because it can run from the context menu
        // before Awake, for example in edit mode.
        CacheRefs();
        _debugDisabled = true;
        Apply();
        Debug.Log($"[ButtonState] {name} をデバッグ無効化");
    }

    [ContextMenu("Debug: ボタンを有効に戻す")]
    private void DebugEnable()
    {
        CacheRefs();
        _debugDisabled = false;
        Apply();
        Debug.Log($"[ButtonState] {name} をデバッグ有効化");
    }

    [ContextMenu("Debug: 有効/無効を切り替え")]
    private void DebugToggle()
    {
        CacheRefs();
        _debugDisabled = !_debugDisabled;
        Apply();
        Debug.Log($"[ButtonState] {name} デバッグ無効 = {_debugDisabled}");
    }
}
