/*
 * Shows one randomly chosen object from its list. Static fields shared across the scene keep at
 * most one object shown and at most one instance running auto mode. Execute shows an object once
 * and, if its AutoToggleManager toggle is on, starts a coroutine that shows again at jittered
 * intervals; Execute is ignored while that coroutine runs. Turning the toggle on starts auto only
 * if _autoAllowed is set, and turning it off stops auto. Execute sets _autoAllowed and
 * StopAuto(true) clears it. When another instance replaces the shown object, the previous owner
 * runs its overwrite actions with the context from its own last Execute.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 登録した擬音オブジェクトの中から、ランダムな1つを表示する。
/// ・表示中の擬音はシーン共通で1つだけ。別インスタンスに上書きされたら、
///   元の持ち主は onOverwrittenByOtherActions を実行する
/// ・AutoToggleManager の該当 toggle がオンなら、間隔ごとに自動で切り替える
///   （オートモードで動くのは同時に1インスタンスだけ）
/// ・StopAuto(true) で止めたら、次の Execute まではトグルからオートを再開しない
/// ・無効化されたら、自分の擬音が表示中であれば非表示にする
/// </summary>
public class RandomOnomatopoeiaAction : GameActionBase
{
    [Header("擬音オブジェクト(シーンに配置・最初は非アクティブ)")]
    public List<GameObject> objects = new List<GameObject>();

    [Tooltip("自動表示の間隔(秒)")]
    public float interval = 2f;

    [Tooltip("間隔のランダム幅(±この秒数)")]
    public float intervalRandomness = 0.5f;

    [Header("オートモード(AutoToggleManagerのID指定)")]
    [Tooltip("AutoToggleManager に登録されている toggle の id")]
    public string autoToggleId;

    [Header("フック(任意)")]
    [Tooltip("自分が表示していた擬音が、別インスタンスに上書きされたときに実行するアクション")]
    public List<GameActionBase> onOverwrittenByOtherActions = new List<GameActionBase>();

    private Coroutine _autoRoutine;
    // Execute で立ち、StopAuto(true) で下がる。立っている間だけ
    // toggle からのオートモード開始を許す
    private bool _autoAllowed;
    /// <summary>
    /// This stays null until the first Execute, so overwrite actions triggered before then receive
    /// a null context.
    /// </summary>
    private GameContext _context; // 上書き通知アクションに渡すため
    /// <summary>
    /// Needed because both OnEnable and Start call TrySubscribe; without it the handler would be
    /// added twice.
    /// </summary>
    private bool _subscribed;

    // 現在『表示中』の擬音と、その持ち主（static・シーン共通）
    private static GameObject s_current;
    private static RandomOnomatopoeiaAction s_currentOwner;
    // 現在オートモードで動いてるインスタンス（同時には1つだけ動かす）
    private static RandomOnomatopoeiaAction s_currentAutoOwner;

    private void OnEnable()
    {
        TrySubscribe();
    }

    private void Start()
    {
        TrySubscribe();
    }

    private void TrySubscribe()
    {
        if (_subscribed) return;
        if (AutoToggleManager.Instance == null) return; // まだ無ければ Start で再試行
        AutoToggleManager.Instance.OnAutoChanged += HandleAutoChanged;
        _subscribed = true;
    }

    private void OnDisable()
    {
        if (_subscribed && AutoToggleManager.Instance != null)
            AutoToggleManager.Instance.OnAutoChanged -= HandleAutoChanged;
        _subscribed = false;
        // Stopping here leaves _autoAllowed set, so after re-enabling, turning the toggle on can
        // restart auto without a new Execute.
        StopAuto(disallowUntilClicked: false);

        // 自分の objects に含まれる擬音が表示中なら消す
        if (s_current != null && objects != null && objects.Contains(s_current))
        {
            s_current.SetActive(false);
            s_current = null;
        }
        if (s_currentOwner == this) s_currentOwner = null;
    }

    private void HandleAutoChanged(string id, bool on)
    {
        // 自分の toggle でなければ無視
        if (id != autoToggleId) return;

        if (on)
        {
            if (!_autoAllowed) return; // 一度停止した後はクリックでの明示的な Execute を待つ
            StartAuto();
        }
        else
        {
            StopAuto();
        }
    }

    public override void Execute(GameContext context)
    {
        // 明示的な Execute でオート許可を立てる
        _autoAllowed = true;
        _context = context;

        // オートモード稼働中は Execute を無視する
        if (_autoRoutine != null) return;

        TryShow();

        // オートモードが有効なら開始
        if (AutoToggleManager.Instance != null && AutoToggleManager.Instance.IsOn(autoToggleId))
            StartAuto();
    }

    private void StartAuto()
    {
        // Refuses on an inactive object or disabled component, where Unity cannot start a
        // coroutine.
        if (!isActiveAndEnabled) return;
        // The previous owner is stopped with the default argument, so its _autoAllowed stays set
        // and it can resume the next time its own toggle turns on.
        if (s_currentAutoOwner != null && s_currentAutoOwner != this)
            s_currentAutoOwner.StopAuto();
        if (_autoRoutine != null) StopCoroutine(_autoRoutine);
        _autoRoutine = StartCoroutine(AutoRoutine());
        s_currentAutoOwner = this;
    }

    /// <summary>
    /// 自動表示を止める。disallowUntilClicked を true にすると、次の Execute が
    /// 来るまで toggle からは自動で再開しない。
    /// 他の擬音がオートモードに入ったときは false（普通に止めるだけ）
    /// </summary>
    public void StopAuto(bool disallowUntilClicked = false)
    {
        if (_autoRoutine != null) StopCoroutine(_autoRoutine);
        _autoRoutine = null;
        if (s_currentAutoOwner == this) s_currentAutoOwner = null;
        if (disallowUntilClicked) _autoAllowed = false;
    }

    private IEnumerator AutoRoutine()
    {
        while (true)
        {
            float wait = interval + Random.Range(-intervalRandomness, intervalRandomness);
            yield return new WaitForSeconds(Mathf.Max(wait, 0.05f));
            // Auto shows go through the same TryShow as clicks, so they can also overwrite another
            // instance and trigger its hooks.
            TryShow();
        }
    }

    private void TryShow()
    {
        if (objects == null || objects.Count == 0)
        {
            Debug.LogWarning("[RandomOnomatopoeiaAction] objects が空です");
            return;
        }

        // The integer Random.Range excludes its upper bound, so every entry is equally likely. A
        // null entry picked here makes this call do nothing.
        GameObject chosen = objects[Random.Range(0, objects.Count)];
        if (chosen == null) return;

        // 別のインスタンスが表示中だったら、その持ち主に「上書きされた」と伝える
        if (s_currentOwner != null && s_currentOwner != this)
            s_currentOwner.NotifyOverwritten();

        // 前に表示中だった別オブジェクトは非表示に
        if (s_current != null && s_current != chosen)
            s_current.SetActive(false);
        // 既に同じオブジェクトなら一度切ってから再表示（クリックごとに切り替わるよう）
        if (chosen == s_current)
            chosen.SetActive(false);

        // When the same object is picked again, the earlier SetActive(false) followed by this call
        // makes its activation callbacks run again.
        chosen.SetActive(true);
        s_current = chosen;
        s_currentOwner = this;
    }

    // 自分が表示していた擬音が、別インスタンスの TryShow で上書きされたときに呼ばれる
    private void NotifyOverwritten()
    {
        // Runs every non-null hook in list order, each receiving the context stored from this
        // instance's own last Execute.
        if (onOverwrittenByOtherActions == null) return;
        foreach (var act in onOverwrittenByOtherActions)
        {
            if (act != null) act.Execute(_context);
        }
    }

}
