/*
 * Scene tests for speech bubbles, vertical text layout and conversation playback. Bubbles are
 * created by type through the SceneTest helper and shown or hidden through DialogueManager or
 * actions. Each bubble is then checked through its root, image and verticalText. Vertical layout
 * is measured from TextMeshPro mesh vertices at font size 10, and conversations are timed at game
 * speed 2.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;
using static DialogueManager.BubbleType;

public class DialogueTests : SceneTest
{
    [Fact]
    public void Dialogue_ShowsOneBubblePerType_AndHides()
    {
        var ctx = Context();
        var bubbles = Bubbles(Self, Self, Other);
        var dialogue = DialogueManager.Instance;
        var sprite = new Sprite();
        Assert.All(bubbles, b => Assert.False(b.root.activeSelf));

        dialogue.Show(0, "あ", sprite);
        Assert.True(bubbles[0].root.activeSelf);
        Assert.Same(sprite, bubbles[0].image.sprite);
        Assert.Equal("あ", bubbles[0].verticalText.text);

        // Showing bubble 1 hides bubble 0 because both are Self. The Other bubble stays open
        // alongside, and a bubble shown without a sprite has none.
        Action<ShowDialogueAction>(a => { a.bubbleIndex = 1; a.text = "い"; }).Execute(ctx);
        dialogue.Show(2, "う");
        Assert.False(bubbles[0].root.activeSelf);
        Assert.True(bubbles[1].root.activeSelf);
        Assert.Equal("い", bubbles[1].verticalText.text);
        Assert.Null(bubbles[1].image.sprite);
        Assert.True(bubbles[2].root.activeSelf);

        dialogue.HideType(Self);
        Assert.False(bubbles[1].root.activeSelf);
        dialogue.Hide(2);
        Assert.False(bubbles[2].root.activeSelf);

        dialogue.Show(0, "え");
        dialogue.Show(2, "お");
        // A click on the manager hides every open bubble.
        Click(dialogue);
        Assert.All(bubbles, b => Assert.False(b.root.activeSelf));

        dialogue.Show(3, "か");
        // An index past the last bubble only warns.
        Assert.True(Logged(LogType.Warning, "フキダシ index 3 が範囲外です"));
    }

    static Vector3 Center(TMP_Text tmp, int index)
    {
        // In a TextMeshPro character quad, vertex 0 is bottom-left and vertex 2 is top-right, so
        // their midpoint is the character's centre.
        var v = tmp.textInfo.meshInfo[0].vertices;
        int i = tmp.textInfo.characterInfo[index].vertexIndex;
        return (v[i] + v[i + 2]) * 0.5f;
    }

    static void AssertAt(TMP_Text tmp, int index, float x, float y)
    {
        var c = Center(tmp, index);
        Assert.Equal(x, c.x, 3);
        Assert.Equal(y, c.y, 3);
    }

    static TMP_Text Vertical(string text, bool rightToLeft = true, bool center = true)
    {
        var vertical = Make<TMPVerticalText>(v =>
        {
            v.GetComponent<TMP_Text>().fontSize = 10f;
            // Right-to-left and per-column centring are set through Set by field name.
            Set(v, "m_RightToLeft", rightToLeft);
            Set(v, "m_CenterEachColumn", center);
        });
        vertical.SetText(text);
        return vertical.GetComponent<TMP_Text>();
    }

    [Fact]
    public void VerticalText_ColumnsRightToLeft_Centred_PunctuationShifted_LongMarksTurned()
    {
        var tmp = Vertical("あい。\nう\nー");
        // Newlines are removed from the displayed text and act only as column breaks; rich text is
        // turned off.
        Assert.Equal("あい。うー", tmp.text);
        Assert.False(tmp.richText);

        // Each cell is 10 units. The three-character first column sits at x 10 with its cells
        // centred on y 0, and the next columns sit at x 0 and x -10 with their single characters
        // at y 0. The full stop is moved from (10, -10) by 2.8 in both x and y.
        AssertAt(tmp, 0, 10f, 10f);
        AssertAt(tmp, 1, 10f, 0f);
        AssertAt(tmp, 2, 12.8f, -7.2f);
        AssertAt(tmp, 3, 0f, 0f);
        AssertAt(tmp, 4, -10f, 0f);

        // 90 度回すと左下の頂点が左上へ
        var v = tmp.textInfo.meshInfo[0].vertices;
        int ch = tmp.textInfo.characterInfo[4].vertexIndex;
        // A cell centred at (-10, 0) with half-size 5 puts its top-left at (-15, 5). The unturned
        // character at (0, 0) keeps its first vertex at its bottom-left, (-5, -5).
        Assert.Equal(new Vector3(-15f, 5f, 0f), v[ch]);
        int plain = tmp.textInfo.characterInfo[3].vertexIndex;
        Assert.Equal(new Vector3(-5f, -5f, 0f), v[plain]);
    }

    [Fact]
    public void VerticalText_LeftToRight_TopAligned()
    {
        var tmp = Vertical("あい\nう", rightToLeft: false, center: false);
        // Left to right, the first column sits at x -5 and the second at x 5. Without centring,
        // the single-character column starts at the top, y 5, instead of the middle.
        AssertAt(tmp, 0, -5f, 5f);
        AssertAt(tmp, 1, -5f, -5f);
        AssertAt(tmp, 2, 5f, 5f);
    }

    [Fact]
    public void Conversation_ShowsLinesInTurn_ThenRunsFinishedActions()
    {
        Context();
        var bubbles = Bubbles(Self, Other);
        var player = Make<ConversationPlayer>();
        var done = Flag("done");
        var play = Action<PlayConversationAction>(a =>
        {
            a.conversation = Conversation((0, "一"), (1, "二"));
            // The null entry is skipped and the flag action still runs.
            a.onFinishedActions.AddRange(new GameActionBase[] { null, SetFlag(done) });
        });
        var states = new List<bool>();
        player.OnPlayingChanged += states.Add;
        GameSpeed.Set(2f);

        // At speed 2 each line lasts 1 s real. At 0.9 s the first line still shows, at 1.1 s the
        // second line shows, and at 2.1 s the conversation is over.
        play.Execute(GameContext.Instance);
        Assert.True(player.IsPlaying);
        Assert.True(bubbles[0].root.activeSelf);
        Assert.Equal("一", bubbles[0].verticalText.text);

        Run(0.9f);
        Assert.False(bubbles[1].root.activeSelf);
        Run(0.2f);
        Assert.False(bubbles[0].root.activeSelf);
        Assert.Equal("二", bubbles[1].verticalText.text);
        Assert.False(GameContext.Instance.HasFlag(done));

        Run(1f);
        Assert.True(GameContext.Instance.HasFlag(done));
        Assert.False(player.IsPlaying);
        // OnPlayingChanged fires once on start and once on finish.
        Assert.Equal(new[] { true, false }, states);
    }

    [Fact]
    public void Conversation_StopHidesAndDropsCallback_EmptyDataWarns()
    {
        var bubbles = Bubbles(Self);
        var player = Make<ConversationPlayer>();
        bool finished = false;

        player.Play(Conversation((0, "一")), () => finished = true);
        // Stopping before the line ends hides the bubble and drops the finish callback, which does
        // not run even after 3 s.
        player.Stop();
        Run(3f);
        Assert.False(finished);
        Assert.False(player.IsPlaying);
        Assert.False(bubbles[0].root.activeSelf);

        // Empty conversation data does not start playback and only warns.
        player.Play(ScriptableObject.CreateInstance<ConversationData>(), () => finished = true);
        Assert.False(player.IsPlaying);
        Assert.True(Logged(LogType.Warning, "会話データが空です"));
    }
}
