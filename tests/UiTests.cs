/*
 * Exercises two UI components through scene setup and simulated time. ButtonState is shown to fade
 * its label when used and to block input while a sequence or conversation is playing, plus hidden
 * debug toggles. ConfirmPopup is shown to open with an Open animation, run the yes callback once
 * and delay deactivation of its root until the close time passes. Private fields are filled with
 * Set, and private debug methods are called through reflection.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest
{
    /// <summary>
    /// Finds a non-public instance method by name and invokes it with no arguments, so debug-only
    /// entries can be driven from a test.
    /// </summary>
    static void ContextMenu(object target, string method)
        => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    [Fact]
    public void ButtonState_DimsWhenUsed_LocksWhilePlaying_DebugMenu()
    {
        Context();
        var sequence = Make<SequenceManager>();
        var conversation = Make<ConversationPlayer>();
        Bubbles(DialogueManager.BubbleType.Self);
        var label = Make<TMP_Text>(t => t.color = new Color(1f, 0f, 0f, 0.8f));
        var state = Make<ButtonState>(b =>
        {
            b.gameObject.AddComponent<Image>();
            b.gameObject.AddComponent<Collider2D>();
            b.gameObject.AddComponent<ActionRunner>();
            b.usedAlpha = 0.5f;
            Set(b, "targetText", label);
        });
        // No CanvasGroup is added in the setup, so this lookup relies on ButtonState providing
        // one.
        var group = state.GetComponent<CanvasGroup>();
        var collider = state.GetComponent<Collider2D>();
        int used = 0;
        state.Used += () => used++;
        Frame();

        Click(state);
        Click(state);
        Assert.Equal(1, used);
        // The used alpha scales the label's original alpha: 0.8 times 0.5 gives 0.4, and ResetUsed
        // restores 0.8.
        Assert.Equal(0.4f, label.color.a, 4);
        state.ResetUsed();
        Assert.Equal(0.8f, label.color.a, 4);

        sequence.SetPlaying(true);
        // Blocked means both raycasts on the group and the 2D collider are off.
        Assert.False(group.blocksRaycasts || collider.enabled);
        sequence.SetPlaying(false);
        Assert.True(group.blocksRaycasts && collider.enabled);

        conversation.Play(Conversation((0, "一")));
        Assert.False(group.blocksRaycasts || collider.enabled);
        // One conversation line keeps input locked until enough simulated time has passed, and 2.1
        // seconds is enough here.
        Run(2.1f);
        Assert.True(group.blocksRaycasts && collider.enabled);

        ContextMenu(state, "DebugDisable");
        Assert.False(group.blocksRaycasts || collider.enabled);
        ContextMenu(state, "DebugEnable");
        // DebugEnable restores input, so the toggle that follows turns it off again.
        Assert.True(group.blocksRaycasts);
        ContextMenu(state, "DebugToggle");
        Assert.False(collider.enabled);
    }

    [Fact]
    public void ConfirmPopup_YesRunsCallbackOnceAndCloses_NoOnlyCloses_ReopenCancelsHide()
    {
        var root = Obj("Root");
        var animator = root.AddComponent<Animator>();
        Button yes = Make<Button>(), no = Make<Button>();
        var popup = Make<ConfirmPopup>(p =>
        {
            Set(p, "root", root);
            Set(p, "yesButton", yes);
            Set(p, "noButton", no);
        });
        // The popup starts with its root inactive before any Show call.
        Assert.False(root.activeSelf);
        int confirmed = 0;

        ConfirmPopup.Instance.Show(() => confirmed++);
        var group = root.GetComponent<CanvasGroup>();
        Assert.True(root.activeSelf && group.blocksRaycasts);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));

        yes.onClick.Invoke();
        Assert.Equal(1, confirmed);
        Assert.False(group.blocksRaycasts || group.interactable);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
        // The root stays active during the close animation and is deactivated only after time
        // passes.
        Assert.True(root.activeSelf);
        Run(0.6f);
        Assert.False(root.activeSelf);

        popup.Show();
        no.onClick.Invoke();
        // Reopening while the close is still pending must keep the root active after the delay has
        // passed.
        popup.Show(); // 閉じる途中で開き直すと、前の非表示は取り消す
        Run(0.6f);
        Assert.True(root.activeSelf && group.blocksRaycasts);
        no.onClick.Invoke();
        Run(0.6f);
        // Show was called without a callback and the no button was used, so the count stays at
        // one.
        Assert.Equal(1, confirmed);
        Assert.False(root.activeSelf);
    }
}
