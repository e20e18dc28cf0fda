/*
 * Shows one group of GameObjects at a time from an ordered list of phases, advancing one phase per
 * Execute call. While the AutoToggleManager toggle named by autoToggleId is on, a timed coroutine
 * advances the phases instead. The first advance shows startIndex. Later ones step forward,
 * wrapping when loop is set and stopping at the last phase otherwise. Every change runs the
 * phase-changed hooks, plus the loop hooks on a wrap. Auto mode needs at least one Execute first,
 * since _autoAllowed is set only there, and StopAuto(true) clears it again until the next Execute.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クリック/自動で複数のオブジェクトを順に切り替えて表示する GameAction。
/// フェーズ = 1回の表示切り替えで出るオブジェクトの集合。
/// </summary>
public class ClickCycleImageAction : GameActionBase
{
    /// <summary>
    /// 1回の切り替えで出す一式。オブジェクトは複数入れられる。
    /// </summary>
    [System.Serializable]
    public class Phase
    {
        [Tooltip("このフェーズで一度に表示するオブジェクト(複数可)")]
        public List<GameObject> objects = new List<GameObject>();
    }

    [Header("フェーズ一覧(上から順に切り替わる)")]
    public List<Phase> phases = new List<Phase>();

    [Tooltip("最後まで行ったら先頭に戻る")]
    public bool loop = true;

    [Tooltip("最初に表示するフェーズ番号(0始まり)。1回目の実行でこのフェーズが出る")]
    public int startIndex = 0;

    [Header("オートモード(AutoToggleManagerのID指定)")]
    [Tooltip("AutoToggleManager に登録されている toggle の id")]
    public string autoToggleId;
    [Tooltip("自動切り替えの間隔(秒)")]
    public float interval = 1f;
    [Tooltip("間隔をゲーム全体の速度(GameSpeed)に連動させる")]
    public bool useGameSpeed = false;

    [Header("フック(任意)")]
    [Tooltip("フェーズが切り替わるたびに実行するアクション(1回目の表示時も含む)")]
    public List<GameActionBase> onPhaseChangedActions = new List<GameActionBase>();
    [Tooltip("1ループ完了(最終フェーズから先頭フェーズへ戻ったとき)に実行するアクション。loop=true のときのみ意味あり")]
    public List<GameActionBase> onLoopActions = new List<GameActionBase>();

    private int _index;
    private bool _started;

    private bool _autoAllowed;
    private Coroutine _autoRoutine;
    private GameContext _context;
    private bool _subscribed;

    private void OnEnable()
    {
        TrySubscribe();
    }

    private void Start()
    {
        TrySubscribe();
    }

    /// <summary>
    /// Called from both OnEnable and Start so that if the manager instance is still null in
    /// OnEnable, Start retries; _subscribed keeps the handler from being attached twice.
    /// </summary>
    private void TrySubscribe()
    {
        if (_subscribed) return;
        if (AutoToggleManager.Instance == null) return;
        AutoToggleManager.Instance.OnAutoChanged += HandleAutoChanged;
        _subscribed = true;
    }

    private void OnDisable()
    {
        if (_subscribed && AutoToggleManager.Instance != null)
            AutoToggleManager.Instance.OnAutoChanged -= HandleAutoChanged;
        _subscribed = false;
        StopAuto();
    }

    private void HandleAutoChanged(string id, bool on)
    {
        // Events for other toggle ids are ignored, and turning on is refused until Execute has run
        // since the last StopAuto(true).
        if (id != autoToggleId) return;
        if (on)
        {
            if (!_autoAllowed) return;
            StartAuto();
        }
        else
        {
            StopAuto();
        }
    }

    public override void Execute(GameContext context)
    {
        _autoAllowed = true;
        _context = context;

        // autoルーチン動作中はフェーズを進めない。
        if (_autoRoutine != null) return;

        // The phase advances before auto starts, so the call itself shows a new phase and the
        // timer counts from there.
        Next();

        if (AutoToggleManager.Instance != null && AutoToggleManager.Instance.IsOn(autoToggleId))
        {
            StartAuto();
        }
    }

    private void StartAuto()
    {
        // Coroutines cannot run on an inactive or disabled behaviour, so auto mode is silently
        // skipped then.
        if (!isActiveAndEnabled) return;
        if (_autoRoutine != null) StopCoroutine(_autoRoutine);
        _autoRoutine = StartCoroutine(AutoRoutine());
    }

    public void StopAuto(bool disallowUntilClicked = false)
    {
        if (_autoRoutine != null)
        {
            StopCoroutine(_autoRoutine);
            _autoRoutine = null;
        }
        if (disallowUntilClicked) _autoAllowed = false;
    }

    /// <summary>
    /// Waits, then advances. The loop ends when Next returns false, which happens only with loop
    /// off at the last phase or with no phases. The wait keeps at least 0.02 s between switches
    /// even when interval is zero or negative.
    /// </summary>
    private IEnumerator AutoRoutine()
    {
        do
        {
            var wait = useGameSpeed ? GameSpeed.Apply(interval) : interval;
            yield return new WaitForSeconds(Mathf.Max(wait, 0.02f));
        } while (Next());
        // Cleared so a later Execute can advance and restart auto after a non-looping run reaches
        // the end.
        _autoRoutine = null;
    }

    /// <summary>
    /// 次のフェーズを表示する。次が無ければ(末尾にいる場合のみ)false。
    /// 1回目の表示では常に startIndex を出す。
    /// </summary>
    private bool Next()
    {
        if (phases == null || phases.Count == 0) return false;

        if (!_started)
        {
            _started = true;
            // startIndex is clamped into range: with 3 phases, startIndex 5 shows phase 2 and -1
            // shows phase 0.
            _index = Mathf.Clamp(startIndex, 0, phases.Count - 1);
            Show(_index);
            Invoke(onPhaseChangedActions);
            return true;
        }

        bool atLast = false;
        if (loop)
        {
            // With 3 phases, index 2 wraps to 0 and marks a completed loop, so onLoopActions run
            // after the phase hooks.
            int next = (_index + 1) % phases.Count;
            atLast = (next == 0);
            _index = next;
        }
        else
        {
            // Without loop the index stays on the last phase and nothing is reshown or invoked.
            if (_index >= phases.Count - 1) return false;
            _index++;
        }

        Show(_index);
        Invoke(onPhaseChangedActions);
        if (atLast) Invoke(onLoopActions);
        return true;
    }

    private void Invoke(List<GameActionBase> actions)
    {
        if (actions == null) return;
        foreach (var a in actions)
        {
            // Hooks receive the context saved by the most recent Execute.
            if (a != null) a.Execute(_context);
        }
    }

    /// <summary>
    /// 指定フェーズだけ出し、それ以外を隠す。
    /// </summary>
    private void Show(int index)
    {
        // Hiding every phase first means an object listed in several phases still ends up shown
        // when it belongs to the selected one.
        HideAll();
        if (index < 0 || index >= phases.Count) return;
        var ph = phases[index];
        if (ph == null) return;
        foreach (var go in ph.objects)
        {
            if (go != null) go.SetActive(true);
        }
    }

    /// <summary>
    /// 全フェーズのオブジェクトを非表示。
    /// </summary>
    private void HideAll()
    {
        foreach (var ph in phases)
        {
            if (ph == null) continue;
            foreach (var go in ph.objects)
            {
                if (go != null) go.SetActive(false);
            }
        }
    }
}
