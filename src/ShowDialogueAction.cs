/*
 * Shows this action's text, and an optional sprite, in the chosen DialogueManager bubble. If there
 * is no manager it logs a warning and does nothing.
 */
using UnityEngine;

/// <summary>
/// DialogueManager のフキダシにテキストを表示する
/// </summary>
public class ShowDialogueAction : GameActionBase
{
    [Tooltip("使用するフキダシの index")]
    public int bubbleIndex;

    [TextArea(2, 5)]
    public string text;

    [Tooltip("フキダシ画像を差し替えたいとき（任意）")]
    public Sprite bubbleSprite;

    public override void Execute(GameContext context)
    {
        if (DialogueManager.Instance == null)
        {
            Debug.LogWarning("[ShowDialogueAction] DialogueManager が見つかりません");
            return;
        }

        // Other bubbles are not hidden first, unlike in ConversationPlayer, so several bubbles can
        // be visible at once.
        DialogueManager.Instance.Show(bubbleIndex, text, bubbleSprite);
    }
}
