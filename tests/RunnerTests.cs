using Xunit;

public class RunnerTests : SceneTest
{
    [Fact]
    public void ClickRunner_RunsActionsInOrderOnLeftClick()
    {
        var ctx = Context();
        var flag = Flag("a");
        var runner = Make<ActionRunner>(r => r.actions.AddRange(new GameActionBase[] { SetFlag(flag), null, SetFlag(flag, FlagOperation.Toggle) }));
        int executed = 0;
        runner.Executed += () => executed++;

        Click(runner, UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        Assert.Equal(0, executed);

        Click(runner);
        Assert.Equal(1, executed);
        Assert.False(ctx.HasFlag(flag));
    }
}
