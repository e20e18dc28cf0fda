/*
 * Scene tests for the runners that execute action lists in response to input or state: clicks,
 * press-and-hold, drags, step sequences and flag conditions. Runners are driven by calling their
 * pointer handlers or the Click and Drag helpers, with time moved forward by Frame and Run. Most
 * checks use Toggle flag actions, whose final value shows whether the actions ran an odd or even
 * number of times.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RunnerTests : SceneTest
{
    [Fact]
    public void ClickRunner_RunsActionsInOrderOnLeftClick()
    {
        var ctx = Context();
        var flag = Flag("a");
        // Actions run in list order and null is skipped: set then toggle leaves the flag off.
        var runner = Make<ActionRunner>(r => r.actions.AddRange(new GameActionBase[] { SetFlag(flag), null, SetFlag(flag, FlagOperation.Toggle) }));
        int executed = 0;
        runner.Executed += () => executed++;

        // ActionRunner ignores a right click and raises no Executed.
        Click(runner, PointerEventData.InputButton.Right);
        Assert.Equal(0, executed);

        Click(runner);
        // Executed is raised once per click, not once per action.
        Assert.Equal(1, executed);
        Assert.False(ctx.HasFlag(flag));
    }

    [Fact]
    public void ClickRunner_WithoutGameContext_LogsErrorAndRunsNothing()
    {
        // No Context() call here, so no GameContext exists.
        var runner = Make<ActionRunner>(r => r.actions.Add(Action<ChangeStatusAction>()));
        int executed = 0;
        runner.Executed += () => executed++;

        Click(runner);

        Assert.Equal(0, executed);
        // Without a context the runner logs an error and stops. The absence of any
        // StatusBarManager warning is taken to mean ChangeStatusAction did not run.
        Assert.True(Logged(LogType.Error, "GameContext が見つかりません"));
        Assert.False(Logged(LogType.Warning, "StatusBarManager"));
    }

    [Fact]
    public void RightClickRunner_RunsOnRightClickOnly()
    {
        var ctx = Context();
        var flag = Flag("r");
        var runner = Make<RightClickActionRunner>(r => r.actions.Add(SetFlag(flag, FlagOperation.Toggle)));
        int executed = 0;
        runner.Executed += () => executed++;

        // RightClickActionRunner ignores the left click and toggles the flag only on the right
        // click.
        Click(runner);
        Assert.False(ctx.HasFlag(flag));

        Click(runner, PointerEventData.InputButton.Right);
        Assert.True(ctx.HasFlag(flag));
        Assert.Equal(1, executed);
    }

    HoldActionRunner Hold(GameFlag flag, GameObject indicator) => Make<HoldActionRunner>(r =>
    {
        r.holdDuration = 0.5f;
        r.holdIndicator = indicator;
        r.actions.Add(SetFlag(flag, FlagOperation.Toggle));
    });

    [Fact]
    public void HoldRunner_RunsOnceAfterHoldDurationAndShowsIndicator()
    {
        var ctx = Context();
        var flag = Flag("h");
        var indicator = Obj("Indicator", active: false);
        var image = indicator.AddComponent<Image>();
        var runner = Hold(flag, indicator);
        Frame();

        runner.OnPointerDown(new PointerEventData());
        // Pressing shows the indicator at once.
        Assert.True(indicator.activeSelf);
        Run(0.25f);
        // 0.25 s of a 0.5 s hold fills the indicator image about halfway.
        Assert.InRange(image.fillAmount, 0.4f, 0.6f);
        Assert.False(ctx.HasFlag(flag));

        // Holding until 1.25 s, well past 0.5 s, still runs the action once, and the fill stays at
        // 1.
        Run(1f);
        Assert.True(ctx.HasFlag(flag)); // Toggle が 2 回走れば元に戻る
        Assert.Equal(1f, image.fillAmount);

        runner.OnPointerUp(new PointerEventData());
        Assert.False(indicator.activeSelf);
    }

    [Fact]
    public void HoldRunner_EarlyReleaseRunsNothing()
    {
        var ctx = Context();
        var flag = Flag("h");
        var indicator = Obj("Indicator", active: false);
        var runner = Hold(flag, indicator);
        Frame();

        runner.OnPointerDown(new PointerEventData());
        // Releasing at 0.3 s, before the 0.5 s hold completes, cancels it: nothing runs and the
        // indicator hides.
        Run(0.3f);
        runner.OnPointerUp(new PointerEventData());
        Run(1f);

        Assert.False(ctx.HasFlag(flag));
        Assert.False(indicator.activeSelf);
    }

    static void Drag(DragActionRunner runner, params Vector2[] path)
    {
        // The drag begins at the first point, every point including the first goes to OnDrag, and
        // OnEndDrag gets the last point.
        var ev = new PointerEventData { position = path[0] };
        runner.OnBeginDrag(ev);
        foreach (var p in path) { ev.position = p; runner.OnDrag(ev); }
        runner.OnEndDrag(ev);
    }

    DragActionRunner DragRunner(params (DragDirection dir, float min, GameFlag flag)[] entries) => Make<DragActionRunner>(r =>
    {
        foreach (var (dir, min, flag) in entries)
            r.dragEntries.Add(new DragActionEntry { direction = dir, minDistance = min, actions = new List<GameActionBase> { SetFlag(flag) } });
    });

    [Fact]
    public void DragRunner_RunsEveryEntryOfTheDragDirectionWhoseDistanceIsMet()
    {
        var ctx = Context();
        GameFlag up = Flag("up"), upFar = Flag("upFar"), right = Flag("right");
        var runner = DragRunner((DragDirection.Up, 50f, up), (DragDirection.Up, 200f, upFar), (DragDirection.Right, 10f, right));
        int executed = 0;
        runner.Executed += () => executed++;

        // The net move is (30, 90), about 94.9 long and mostly upward, so only the 50-unit Up
        // entry runs. The Right entry is not chosen even though the x move exceeds its minimum,
        // and the 200-unit Up entry logs a shortfall. The midpoint (140, 150) does not count.
        Drag(runner, new Vector2(100f, 100f), new Vector2(140f, 150f), new Vector2(130f, 190f));

        Assert.True(ctx.HasFlag(up));
        Assert.False(ctx.HasFlag(upFar));
        Assert.False(ctx.HasFlag(right));
        // Executed is raised once even though several entries were checked.
        Assert.Equal(1, executed);
        Assert.True(Logged(LogType.Log, "距離不足"));
    }

    [Fact]
    public void DragRunner_ShortDragRunsNothing_AndMovingDragFollowsPointerAndCountsNetDistance()
    {
        var ctx = Context();
        var left = Flag("left");
        Make<Camera>();
        var runner = DragRunner((DragDirection.Left, 100f, left));
        int executed = 0;
        runner.Executed += () => executed++;

        // The move (-60, 10) is about 60.8 long, logged rounded as 61, which is under the 100
        // needed for Left.
        Drag(runner, new Vector2(500f, 500f), new Vector2(440f, 510f));
        Assert.False(ctx.HasFlag(left));
        Assert.Equal(0, executed);
        Assert.True(Logged(LogType.Log, "距離不足: 61 / 100"));

        // 1080 ピクセル = 10 ワールド単位
        // 動かしながらでも、開始位置からの正味の距離と方向で判定する
        runner.moveWithDrag = true;
        // Five points 27 px apart give a net move of -108 px. At 108 px per world unit the object
        // ends at x -1, and since 108 is at least 100, Left runs.
        Drag(runner, new Vector2(500f, 500f), new Vector2(473f, 500f), new Vector2(446f, 500f), new Vector2(419f, 500f), new Vector2(392f, 500f));
        Assert.Equal(-1f, runner.transform.position.x, 3);
        Assert.Equal(0f, runner.transform.position.y, 3);
        Assert.True(ctx.HasFlag(left));
        Assert.Equal(1, executed);
    }

    // 1 行の会話（速度 2 倍で 1 秒）と待ち時間を持つ 2 ステップのシーケンス
    SequenceRunner Sequence(GameFlag first, GameFlag second, bool playOnStart)
    {
        Context();
        Make<SequenceManager>();
        Make<ConversationPlayer>();
        Bubbles(DialogueManager.BubbleType.Self);
        GameSpeed.Set(2f);
        return Make<SequenceRunner>(r =>
        {
            // playOnStart is set through Set by field name.
            Set(r, "playOnStart", playOnStart);
            // Step one toggles first, plays a one-line conversation, then waits 1 s scaled; step
            // two sets second.
            r.steps.Add(new SequenceStep { actions = { SetFlag(first, FlagOperation.Toggle) }, conversation = Conversation((0, "はい")), waitDuration = 1f });
            r.steps.Add(new SequenceStep { actions = { SetFlag(second) } });
        });
    }

    [Fact]
    public void Sequence_RunsStepsWaitingForConversationThenScaledWait()
    {
        GameFlag first = Flag("first"), second = Flag("second");
        var runner = Sequence(first, second, playOnStart: true);
        var states = new List<bool>();
        SequenceManager.Instance.OnPlayingChanged += states.Add;

        // With playOnStart, the sequence has begun by the first frame, and step one's actions have
        // already run.
        Frame();
        var ctx = GameContext.Instance;
        Assert.True(ctx.HasFlag(first));
        Assert.True(SequenceManager.Instance.IsPlaying);

        Run(0.9f);  // 会話中
        Assert.True(ConversationPlayer.Instance.IsPlaying);
        Run(0.35f); // 会話は終わり、待ち時間 1 / 2 秒の途中
        Assert.False(ConversationPlayer.Instance.IsPlaying);
        Assert.False(ctx.HasFlag(second));

        // The conversation ends at 1.0 s real and the 0.5 s real wait at 1.5 s. By 1.6 s, step two
        // has run and the sequence is over.
        Run(0.35f);
        Assert.True(ctx.HasFlag(second));
        Assert.False(SequenceManager.Instance.IsPlaying);
        Assert.Equal(new[] { true, false }, states);
    }

    [Fact]
    public void Sequence_IgnoresStartWhilePlaying_AndStopEndsIt()
    {
        GameFlag first = Flag("first"), second = Flag("second");
        var runner = Sequence(first, second, playOnStart: false);
        Frame();
        var ctx = GameContext.Instance;

        Click(runner);
        // The click starts the sequence, and this Play call while it is playing is ignored.
        runner.Play();
        Assert.True(ctx.HasFlag(first)); // 2 回目が走れば Toggle で戻る

        // Stop ends both the sequence and its conversation, so the second step does not run later.
        runner.Stop();
        Assert.False(SequenceManager.Instance.IsPlaying);
        Assert.False(ConversationPlayer.Instance.IsPlaying);
        Run(3f);
        Assert.False(ctx.HasFlag(second));
    }

    FlagTriggerRunner Trigger(GameFlag watched, GameFlag target, bool whenMet = true, bool onlyOnce = true) => Make<FlagTriggerRunner>(t =>
    {
        // The condition watches one flag. Each firing toggles target, so target's value reflects
        // the number of firings by parity.
        t.condition.flagIds.Add(watched);
        t.triggerWhenConditionMet = whenMet;
        t.onlyOnce = onlyOnce;
        t.actions.Add(SetFlag(target, FlagOperation.Toggle));
    });

    [Fact]
    public void FlagTrigger_FiresOnceWhenConditionMet_UntilReset()
    {
        var ctx = Context();
        GameFlag watched = Flag("watched"), target = Flag("target");
        var trigger = Trigger(watched, target);
        Frame();

        // Changing an unrelated flag does not fire the trigger.
        ctx.SetFlag(Flag("other"));
        Assert.False(ctx.HasFlag(target));
        ctx.SetFlag(watched);
        Assert.True(ctx.HasFlag(target));

        ctx.UnsetFlag(watched);
        // With onlyOnce, meeting the condition a second time does nothing, so target stays on.
        ctx.SetFlag(watched);
        Assert.True(ctx.HasFlag(target));

        // ResetTrigger re-arms it: meeting the condition again toggles target back off.
        trigger.ResetTrigger();
        ctx.UnsetFlag(watched);
        ctx.SetFlag(watched);
        Assert.False(ctx.HasFlag(target));
    }

    [Fact]
    public void FlagTrigger_EveryChangeWhenNotOnlyOnce_AndOnUnmetCondition()
    {
        var ctx = Context();
        GameFlag watched = Flag("watched"), onMet = Flag("onMet"), onUnmet = Flag("onUnmet");
        Trigger(watched, onMet, onlyOnce: false);
        Trigger(watched, onUnmet, whenMet: false, onlyOnce: false);
        Frame();

        // Each trigger fires on every change into its own case: onMet when watched is set, onUnmet
        // when it is cleared.
        ctx.SetFlag(watched);
        Assert.True(ctx.HasFlag(onMet));
        Assert.False(ctx.HasFlag(onUnmet));

        ctx.UnsetFlag(watched);
        Assert.True(ctx.HasFlag(onUnmet));
        ctx.SetFlag(watched);
        // Setting watched again fires onMet a second time, toggling it off.
        Assert.False(ctx.HasFlag(onMet));
    }
}
