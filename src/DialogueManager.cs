/*
 * Drives a fixed set of speech bubbles chosen by index, each tagged as Self or Other. Show makes
 * one bubble visible with new text and an optional new sprite while hiding other bubbles of the
 * same type, so through Show at most one bubble per type is active. The Hide methods and a click
 * on this object close bubbles, and Awake starts them all hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DialogueManager : MonoBehaviour, IPointerClickHandler
{
    public static DialogueManager Instance { get; private set; }

    public enum BubbleType
    {
        Self,   // 自分
        Other   // 相手
    }

    [System.Serializable]
    public class Bubble
    {
        [Tooltip("フキダシのタイプ（自分 / 相手）。位置などはオブジェクト側で設定")]
        public BubbleType type;

        [Tooltip("表示/非表示するフキダシのルート")]
        public GameObject root;

        [Tooltip("フキダシ画像（任意。実行時に差し替えたいとき用）")]
        public Image image;

        [Tooltip("縦書きテキスト（TMPVerticalText を割り当てる。生の TMP ではない）")]
        public TMPVerticalText verticalText;
    }

    [Header("フキダシ一覧（index で指定）")]
    [SerializeField] private List<Bubble> bubbles = new List<Bubble>();

    // ---- Unity ライフサイクル ----

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        HideAll();
    }

    // ---- 表示制御 ----

    public void Show(int index, string text, Sprite bubbleSprite = null)
    {
        var bubble = GetBubble(index);
        if (bubble == null) return;

        var type = bubble.type;

        // Example: with bubbles [Self, Other, Self], Show(2, ...) hides index 0 if it is active
        // and leaves index 1 alone.
        for (int i = 0; i < bubbles.Count; i++)
        {
            if (i == index) continue;
            var other = bubbles[i];
            if (other == null) continue;
            if (other.type == type && other.root != null && other.root.activeSelf)
                other.root.SetActive(false);
        }

        // The sprite is replaced only when both an Image and a sprite are given; otherwise the
        // bubble keeps its last sprite.
        if (bubble.image != null && bubbleSprite != null)
        {
            bubble.image.sprite  = bubbleSprite;
            bubble.image.enabled = true;
        }

        if (bubble.root != null)
            bubble.root.SetActive(true);

        // Text is still set when root is null, and a missing vertical text only logs, so the
        // bubble may show without updated text.
        if (bubble.verticalText != null)
            bubble.verticalText.SetText(text);
        else
            Debug.LogWarning($"[DialogueManager] bubbles[{index}] に TMPVerticalText が未設定です");
    }

    public void Hide(int index)
    {
        var bubble = GetBubble(index);
        if (bubble?.root != null)
            bubble.root.SetActive(false);
    }

    public void HideType(BubbleType type)
    {
        foreach (var b in bubbles)
        {
            if (b == null) continue;
            if (b.type == type && b.root != null)
                b.root.SetActive(false);
        }
    }

    public void HideAll()
    {
        foreach (var b in bubbles)
            if (b?.root != null)
                b.root.SetActive(false);
    }

    // ---- クリック検知（IPointerClickHandler）----

    public void OnPointerClick(PointerEventData eventData)
    {
        // Any click reaching this object's raycast target closes every bubble, whatever the
        // button.
        HideAll();
    }

    // ---- プライベート ----

    private Bubble GetBubble(int index)
    {
        // Out-of-range indices log and return null, so Show and Hide quietly do nothing; an
        // in-range but empty slot also returns null.
        if (index < 0 || index >= bubbles.Count)
        {
            Debug.LogWarning($"[DialogueManager] フキダシ index {index} が範囲外です（0〜{bubbles.Count - 1}）");
            return null;
        }
        return bubbles[index];
    }
}
