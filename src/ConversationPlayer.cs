/*
 * Plays a ConversationData through a coroutine. For each line it hides all bubbles, shows the line
 * in its bubble through DialogueManager, and waits lineInterval scaled by GameSpeed. IsPlaying and
 * OnPlayingChanged fire only on real changes and let other components lock input during playback.
 * Calling Play while a conversation is running stops it without calling its callback. Stop also
 * discards the callback and hides every bubble.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// フキダシ会話の再生。
/// 行ごとに DialogueManager でフキダシを切り替えて順に表示し、終了時に
/// onFinished を呼ぶ。再生速度は GameSpeed に従う
/// </summary>
public class ConversationPlayer : MonoBehaviour
{
    public static ConversationPlayer Instance { get; private set; }

    [Tooltip("1行あたりの基準切り替わり間隔（秒）。GameSpeed で縮められる")]
    [SerializeField] private float lineInterval = 2f;

    public float Speed => GameSpeed.Multiplier;

    /// <summary>会話の再生中か（ButtonState が参照する）</summary>
    public bool IsPlaying { get; private set; }

    /// <summary>再生状態が変化したとき（ButtonState が参照する）</summary>
    public event Action<bool> OnPlayingChanged;

    private Coroutine _coroutine;
    private Action _onFinished;

    private void Awake()
    {
        // Duplicates destroy themselves. The instance is not kept across scene loads.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
    }

    /// <summary>
    /// 会話を再生する。終了時に onFinished を呼ぶ
    /// </summary>
    public void Play(ConversationData data, Action onFinished = null)
    {
        // Invalid data returns before anything else happens, so a conversation that is already
        // running keeps playing.
        if (data == null || data.lines == null || data.lines.Count == 0)
        {
            Debug.LogWarning("[ConversationPlayer] 会話データが空です");
            return;
        }

        if (_coroutine != null) StopCoroutine(_coroutine);
        _onFinished = onFinished;
        // The playing flag is raised before the coroutine starts, so listeners lock input before
        // the first line is shown.
        SetPlaying(true);
        _coroutine = StartCoroutine(PlayRoutine(data));
    }

    public void Stop()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
        _onFinished = null;
        SetPlaying(false);
        DialogueManager.Instance?.HideAll();
    }

    private IEnumerator PlayRoutine(ConversationData data)
    {
        var dialogue = DialogueManager.Instance;
        if (dialogue == null)
        {
            Debug.LogError("[ConversationPlayer] DialogueManager が見つかりません");
            // Without a DialogueManager, playback ends without invoking onFinished.
            SetPlaying(false);
            yield break;
        }

        // Each iteration hides the previous bubble, but nothing after the loop hides the last one,
        // so it stays visible when the conversation finishes normally.
        for (int i = 0; i < data.lines.Count; i++)
        {
            var line = data.lines[i];

            // 前の行のフキダシを隠してから表示（フキダシ切替）
            dialogue.HideAll();
            dialogue.Show(line.bubbleIndex, line.text, null);

            // 切り替え間隔は GameSpeed に連動
            yield return new WaitForSeconds(GameSpeed.Apply(lineInterval));
        }

        _coroutine = null;
        SetPlaying(false);
        // The callback is copied and cleared before it is invoked, so a Play started from inside
        // it keeps the new callback instead of having it wiped.
        var cb = _onFinished;
        _onFinished = null;
        cb?.Invoke();
    }

    private void SetPlaying(bool value)
    {
        // Repeated calls with the same value raise no event, which is why Play can call this even
        // while already playing.
        if (IsPlaying == value) return;
        IsPlaying = value;
        OnPlayingChanged?.Invoke(value);
    }

    /// <summary>再生速度を GameSpeed に直接セットする</summary>
    public void SetSpeed(float value)
    {
        GameSpeed.Set(value);
    }
}
