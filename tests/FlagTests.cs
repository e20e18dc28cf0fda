/*
 * Checks flag bookkeeping on the shared context and the two consumers built on it: the per-object
 * visibility controller and the standalone condition evaluator. Each test gets a fresh context
 * from Context(), then drives it either through flag commands or through direct SetFlag/UnsetFlag
 * calls. The visibility assertions often run with no Frame() between a flag change and the check,
 * so they rely on the controller reacting to flag changes at once, with only deferred hides
 * waiting for a frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlagTests : SceneTest
{
    [Fact]
    public void Flags_SetUnsetToggle_RaiseOncePerRealChange()
    {
        var ctx = Context();
        var flag = Flag("f");
        var changes = new List<GameFlag>();
        // Every real state change appends the flag here, so the list length counts the events
        // raised.
        ctx.OnFlagChanged += changes.Add;

        SetFlag(flag).Execute(ctx);
        SetFlag(flag).Execute(ctx);
        Assert.True(ctx.HasFlag(flag));
        Assert.Single(changes);

        // Trace: Set raises one event, the repeated Set raises none, Toggle clears the flag and
        // raises the second, Unset on a cleared flag raises none, and Toggle with null is ignored,
        // giving exactly two entries.
        SetFlag(flag, FlagOperation.Toggle).Execute(ctx);
        SetFlag(flag, FlagOperation.Unset).Execute(ctx);
        SetFlag(null, FlagOperation.Toggle).Execute(ctx);
        Assert.False(ctx.HasFlag(flag));
        Assert.False(ctx.HasFlag(null));
        Assert.Equal(new[] { flag, flag }, changes);
    }

    [Fact]
    public void Visibility_FollowsFlags_HideWins_EmptyShow_Deferred_ReshowCancelsDeferred()
    {
        var ctx = Context();
        GameFlag a = Flag("a"), b = Flag("b");
        GameObject shown = Obj("shown"), never = Obj("never"), deferred = Obj("deferred");
        var controller = Make<VisibilityGroupController>(v =>
        {
            v.entries.Add(new VisibilityGroupController.Entry { target = shown });
            v.entries[0].showCondition.flagIds.Add(a);
            v.entries[0].hideCondition.flagIds.Add(b);
            // This entry has no show flags, and with the empty-means-always switch off it must
            // stay hidden.
            v.entries.Add(new VisibilityGroupController.Entry { target = never, showConditionEmptyMeansAlways = false });
            v.entries.Add(new VisibilityGroupController.Entry { target = deferred, deferDeactivate = true });
            v.entries[2].showCondition.flagIds.Add(a);
        });

        // No flags are set yet, so the first frame hides the non-deferred entries at once.
        Frame();
        Assert.False(shown.activeSelf);
        Assert.False(never.activeSelf);
        Assert.True(deferred.activeSelf); // 1 フレーム遅れて消える
        Frame();
        Assert.False(deferred.activeSelf);

        ctx.SetFlag(a);
        Assert.True(shown.activeSelf);
        Assert.True(deferred.activeSelf);
        ctx.UnsetFlag(a);
        // Hiding and reshowing within one frame leaves a hide pending for the deferred entry,
        // which the reshow cancels.
        ctx.SetFlag(a);
        Frame();
        Assert.True(deferred.activeSelf); // 同じフレームで再表示なら保留中の非表示は取り消す

        // The hide condition overrides the show condition even though a is still set.
        ctx.SetFlag(b);
        Assert.False(shown.activeSelf);

        ctx.UnsetFlag(a);
        Assert.True(deferred.activeSelf);
        Frame();
        Assert.False(deferred.activeSelf);

        // RefreshAll reapplies every entry, undoing outside activation changes.
        never.SetActive(true);
        controller.RefreshAll();
        Assert.False(never.activeSelf);
    }

    [Fact]
    public void VisibilityCondition_AndOr_WithFlagShouldBeSetFalse()
    {
        var ctx = Context();
        GameFlag a = Flag("a"), b = Flag("b");
        // With flagShouldBeSet false, And passes only while every listed flag is unset, and Or
        // passes while any one is unset.
        var and = new VisibilityCondition { conditionType = ConditionType.And, flagShouldBeSet = false, flagIds = { a, b } };
        var or = new VisibilityCondition { conditionType = ConditionType.Or, flagShouldBeSet = false, flagIds = { a, b } };

        Assert.True(and.Evaluate(ctx));
        ctx.SetFlag(a);
        Assert.False(and.Evaluate(ctx));
        Assert.True(or.Evaluate(ctx));
        ctx.SetFlag(b);
        Assert.False(or.Evaluate(ctx));
        // An Or condition with no flags still evaluates true, even with both a and b set.
        Assert.True(new VisibilityCondition { conditionType = ConditionType.Or }.Evaluate(ctx));
    }
}
