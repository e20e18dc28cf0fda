/*
 * Shows a modal yes/no popup through the static Instance and hides it again after a close
 * animation. Awake wires both buttons and deactivates root, so Show has to be called after Awake.
 * Show stores the optional callback, cancels any pending hide and turns input back on. Both
 * buttons go through BeginClose, which cuts raycasts at once and schedules HideAfter. The
 * coroutine handle kept in _closing lets a later Show or close cancel that pending hide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 汎用確認ポップアップ
///
/// 使い方:
///   ConfirmPopup.Instance.Show();
///
/// 純粋な「本文＋はい／いいえ」だけのポップアップ。
///
/// Inspectorで以下を設定する：
///   root        : 表示/非表示するポップアップ丸ごと（最初は非アクティブにしておく）
///   closeDelay  : Close アニメ後に非表示にするまでの秒数
///   messageText : 本文を表示するTMP_Text
///   yesButton   : 「はい」ボタン
///   noButton    : 「いいえ」ボタン
///   animator    : (任意) Open / Close の2ステートがあるAnimator
/// </summary>
public class ConfirmPopup : MonoBehaviour
{
    [Header("UI参照")]
    [Tooltip("表示/非表示するポップアップ本体（最初は非アクティブ。暗転背景もこの中に入れる）")]
    [SerializeField] private GameObject root;
    [Tooltip("Open/Close アニメの Animator（任意）")]
    [SerializeField] private Animator animator;
    [SerializeField] private TMP_Text messageText;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;

    public static ConfirmPopup Instance { get; private set; }

    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Replaced on every Show, including with null when no callback is passed.
    /// </summary>
    private System.Action _onYes;
    /// <summary>
    /// Non-null only while a hide is pending, because HideAfter clears it when it finishes.
    /// </summary>
    private Coroutine _closing;
    [Header("閉じるアニメ後に非表示にするまでの時間（秒）")]
    [SerializeField] private float closeDelay = 0.5f;

    void Awake()
    {
        Instance = this;

        // Falls back to this object, so root is non-null for the rest of the class.
        if (root == null) root = gameObject;
        if (animator == null && root != null) animator = root.GetComponent<Animator>();

        _canvasGroup = root.GetComponent<CanvasGroup>();
        // A CanvasGroup is added if missing because Show and BeginClose toggle input through it.
        if (_canvasGroup == null) _canvasGroup = root.AddComponent<CanvasGroup>();

        if (yesButton != null) yesButton.onClick.AddListener(OnYes);
        if (noButton != null) noButton.onClick.AddListener(OnNo);

        root.SetActive(false);
    }

    /// <summary>
    /// ポップアップを表示する（onYes は「はい」で呼ばれる）
    /// </summary>
    public void Show(System.Action onYes = null)
    {
        _onYes = onYes;
        // 閉じている途中なら、保留中の非表示を取り消す
        if (_closing != null) { StopCoroutine(_closing); _closing = null; }
        root.SetActive(true);
        _canvasGroup.blocksRaycasts = true;
        _canvasGroup.interactable = true;
        if (animator != null) animator.Play("Open");
    }

    void OnYes()
    {
        var cb = _onYes;
        BeginClose();
        // The callback runs after BeginClose, so a callback that calls Show again cancels the hide
        // just scheduled and the popup stays open.
        cb?.Invoke();
    }

    void OnNo()
    {
        BeginClose();
    }

    /// <summary>
    /// Close アニメを再生し、終わったら非アクティブにする。
    /// 先にクリックを止める（blocksRaycasts）ので、消えかけの最中も下が反応しない。
    /// </summary>
    void BeginClose()
    {
        _canvasGroup.blocksRaycasts = false;
        _canvasGroup.interactable = false;
        if (animator != null) animator.Play("Close");

        // Stopping the previous coroutine keeps at most one pending hide, so repeated closes
        // restart the delay instead of stacking.
        if (_closing != null) StopCoroutine(_closing);
        _closing = StartCoroutine(HideAfter(closeDelay));
    }

    IEnumerator HideAfter(float t)
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 keeps the popup visible until time
        // resumes.
        yield return new WaitForSeconds(t);
        root.SetActive(false);
        _closing = null;
    }
}
