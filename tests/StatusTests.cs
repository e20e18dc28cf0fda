/*
 * Tests of status bars and the actions that change them. Each test builds a GameContext and a
 * StatusBarManager from entries, runs actions with Execute on that context, and checks values,
 * slider positions, flags and warnings. Values are clamped to 0..max. Max actions fire only when
 * the max is reached, and can wait between steps. Each action has a contribution limit that can be
 * reset, and threshold comparisons set or clear a flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatusTests : SceneTest
{
    /// <summary>
    /// The onMax actions are copied into the entry's list, which is empty when none are given.
    /// </summary>
    static StatusBarEntry Entry(string id, float initial, float max, Slider slider = null, params TimedAction[] onMax)
        => new StatusBarEntry { statusId = id, initialValue = initial, maxValue = max, slider = slider, onMaxActions = new List<TimedAction>(onMax) };

    /// <summary>
    /// Builds a ChangeStatusAction that adds amount to the bar on each Execute, up to limit in
    /// total across calls.
    /// </summary>
    static ChangeStatusAction Change(string id, float amount, float limit = 0f)
        => Action<ChangeStatusAction>(a => { a.statusId = id; a.amount = amount; a.contributionLimit = limit; });

    [Fact]
    public void StatusBars_KeepValuesOnSliders_AndRunMaxActionsThroughSceneContext()
    {
        var ctx = Context();
        GameFlag first = Flag("first"), second = Flag("second");
        var slider = Make<Slider>();
        var change = Change("hp", 15f, limit: 20f);
        // hp starts at 30 of 50; reaching 50 sets first, then after a one-second wait sets second.
        var bars = Bars(Entry("hp", 30f, 50f, slider,
            new TimedAction { action = SetFlag(first), waitAfter = 1f },
            new TimedAction { action = SetFlag(second) }));

        Assert.Equal(30f, bars.GetValue("hp"));
        Assert.Equal(50f, bars.GetMaxValue("hp"));
        Assert.Equal(30f, slider.value);

        change.Execute(ctx);
        // 30 + 15 = 45, using 15 of the action's limit of 20.
        Assert.Equal(45f, slider.value);
        // 上限の残り 5 だけ加算して Max に到達する
        change.Execute(ctx);
        Assert.Equal(50f, slider.value);
        // AddValue returns the amount actually added, which is 0 at the max.
        Assert.Equal(0f, bars.AddValue("hp", 15f));
        // Reaching the max runs the first action at once, while second is still behind the
        // one-second wait.
        Assert.True(ctx.HasFlag(first));
        Assert.False(ctx.HasFlag(second));
        // 1.1 s passes the 1 s wait, so second is now set.
        Run(1.1f);
        Assert.True(ctx.HasFlag(second));

        // Max 到達で、満たしたアクション自身の貢献量もリセットされる
        bars.SetValue("hp", -5f);
        // -5 is clamped to the floor of 0.
        Assert.Equal(0f, slider.value);
        change.Execute(ctx);
        change.Execute(ctx);
        change.Execute(ctx);
        // With the count reset at the max, three calls add 15, 5 and 0 to reach the limit of 20.
        Assert.Equal(20f, bars.GetValue("hp"));

        bars.SetVisible("hp", false);
        // Hiding a bar deactivates its slider's GameObject.
        Assert.False(slider.gameObject.activeSelf);

        // An unknown id adds nothing and returns 0; SetValue warns, and GetValue gives 0.
        Assert.Equal(0f, bars.AddValue("mp", 5f));
        bars.SetValue("mp", 5f);
        Assert.True(Logged(LogType.Warning, "statusId 'mp' が見つかりません"));
        Assert.Equal(0f, bars.GetValue("mp"));
    }

    [Fact]
    public void StatusBars_ClampInitialValue_AndFireMaxOnlyOnReachingIt()
    {
        var ctx = Context();
        var full = Flag("full");
        var bars = Bars(Entry("hp", 150f, 100f, null, new TimedAction { action = SetFlag(full, FlagOperation.Toggle) }));
        // An initial 150 above the max of 100 is clamped to 100.
        Assert.Equal(100f, bars.GetValue("hp"));

        bars.SetValue("hp", 100f);
        // Setting 100 while already at 100 does not count as reaching the max, so the toggle does
        // not run.
        Assert.False(ctx.HasFlag(full));

        bars.SetValue("hp", 90f);
        // 90 + 30 reaches 100 and toggles the flag on; the next +30 stays at 100 without firing,
        // or the toggle would turn it back off.
        bars.AddValue("hp", 30f);
        bars.AddValue("hp", 30f);
        Assert.True(ctx.HasFlag(full));
    }

    [Fact]
    public void ChangeStatus_AddsUpToContributionLimit_UntilReset()
    {
        var ctx = Context();
        var bars = Bars(Entry("hp", 50f, 100f));
        var change = Change("hp", 5f, limit: 12f);
        // The targets include a null next to change, and the reset must still clear change's
        // count.
        var reset = Action<ResetChangeStatusContributionAction>(a => a.targets.AddRange(new[] { change, null }));

        change.Execute(ctx);
        change.Execute(ctx);
        change.Execute(ctx);
        change.Execute(ctx);
        // The calls add 5, 5, 2 and then 0, because only 2 of the limit of 12 is left for the
        // third call; 50 becomes 62.
        Assert.Equal(62f, bars.GetValue("hp"));

        reset.Execute(ctx);
        change.Execute(ctx);
        // After the reset the full 5 applies again: 62 + 5 = 67.
        Assert.Equal(67f, bars.GetValue("hp"));
    }

    [Fact]
    public void ChangeStatus_CapsDecreases_AndCountsOnlyWhatWasApplied()
    {
        var ctx = Context();
        var bars = Bars(Entry("hp", 50f, 100f), Entry("mp", 98f, 100f));
        var down = Change("hp", -5f, limit: 7f);
        down.Execute(ctx);
        down.Execute(ctx);
        down.Execute(ctx);
        // A decrease counts by its size against the limit: 5 + 2 = 7 come off, so 50 becomes 43.
        Assert.Equal(43f, bars.GetValue("hp"));

        var up = Change("mp", 5f, limit: 10f);
        up.Execute(ctx);          // 2 だけ入る
        bars.SetValue("mp", 50f);
        up.Execute(ctx);
        up.Execute(ctx);
        // Only the 2 actually applied counts toward the limit of 10, so from 50 the next calls add
        // 5 and 3, giving 58.
        Assert.Equal(58f, bars.GetValue("mp"));
    }

    [Fact]
    public void SetStatusToHalf_SetsHalfOfMax()
    {
        var ctx = Context();
        var bars = Bars(Entry("hp", 10f, 80f));
        Action<SetStatusToHalfAction>(a => a.statusId = "hp").Execute(ctx);
        // Half of the max of 80 is 40, whatever the current value of 10.
        Assert.Equal(40f, bars.GetValue("hp"));
    }

    [Theory]
    [InlineData(CompareOperator.GreaterThan, false)]
    [InlineData(CompareOperator.GreaterThanOrEqual, true)]
    [InlineData(CompareOperator.LessThan, false)]
    [InlineData(CompareOperator.LessThanOrEqual, true)]
    [InlineData(CompareOperator.Equal, true)]
    public void StatusToFlag_ComparesBarValueWithThreshold(CompareOperator op, bool met)
    {
        var ctx = Context();
        // hp 50 against a threshold of 50, so only the strict comparisons are unmet.
        Bars(Entry("hp", 50f, 100f));
        var flag = Flag("f");
        var action = Action<StatusToFlagAction>(a =>
        {
            a.statusId = "hp";
            a.compareOperator = op;
            a.threshold = 50f;
            a.flag = flag;
            a.operation = FlagOperation.Set;
            a.useElseOperation = true;
        });
        // The flag is set first, so an unmet comparison must clear it through the else operation,
        // while a met one keeps it with Set.
        ctx.SetFlag(flag);

        action.Execute(ctx);
        Assert.Equal(met, ctx.HasFlag(flag));
    }

    [Fact]
    public void StatusToFlag_WithoutElseLeavesFlag_AndUnknownIdWarns()
    {
        var ctx = Context();
        Bars(Entry("hp", 10f, 100f));
        var flag = Flag("f");
        ctx.SetFlag(flag);
        // compareOperator keeps its default and useElseOperation stays off.
        var action = Action<StatusToFlagAction>(a => { a.statusId = "hp"; a.threshold = 50f; a.flag = flag; a.operation = FlagOperation.Unset; });

        action.Execute(ctx);
        // The flag stays set, so the default comparison of 10 with 50 is unmet, and with no else
        // operation nothing is written.
        Assert.True(ctx.HasFlag(flag));

        action.statusId = "mp";
        action.compareOperator = CompareOperator.LessThan;
        // An unregistered id only warns, and the flag is left as it was.
        action.Execute(ctx);
        Assert.True(ctx.HasFlag(flag));
        Assert.True(Logged(LogType.Warning, "statusId 'mp' が未登録です"));
    }

    [Fact]
    public void StatusActions_WithoutStatusBarManager_Warn()
    {
        var ctx = Context();
        // With no StatusBarManager in the scene, each action warns with its own class name in
        // brackets.
        Change("hp", 5f).Execute(ctx);
        Action<SetStatusToHalfAction>().Execute(ctx);
        Action<StatusToFlagAction>().Execute(ctx);
        Assert.True(Logged(LogType.Warning, "[ChangeStatusAction] StatusBarManager が見つかりません"));
        Assert.True(Logged(LogType.Warning, "[SetStatusToHalfAction] StatusBarManager が見つかりません"));
        Assert.True(Logged(LogType.Warning, "[StatusToFlagAction] StatusBarManager が見つかりません"));
    }
}
