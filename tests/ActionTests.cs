/*
 * Scene tests for the game's actions and the components they drive. Each test builds objects and
 * components through the SceneTest helpers and executes actions against a context. It then moves
 * time forward with Frame or Run and asserts on activeSelf, component values, flags and logged
 * warnings. Small builder methods share set-up between tests, such as an overlay fade, a set of
 * auto toggles, a click cycle and an onomatopoeia action. Some tests set a global game speed of 2,
 * so the expected times are given in real seconds after that scaling.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ActionTests : SceneTest
{
    [Fact]
    public void Expression_ListedPartsOn_OtherPartsOff()
    {
        // mouth1 starts inactive, so the test shows a listed part being switched on, not merely
        // left on.
        GameObject eye1 = Obj("eye1"), eye2 = Obj("eye2"), mouth1 = Obj("mouth1", false), mouth2 = Obj("mouth2");
        Make<ExpressionManager>(m => { m.eyes.AddRange(new[] { eye1, eye2 }); m.mouths.AddRange(new[] { mouth1, mouth2 }); });
        var action = Action<SetExpressionAction>(a => { a.eyes.Add(eye2); a.mouths.Add(mouth1); });

        action.Execute(Context());
        // Every part in the manager's lists ends in the state of its membership in the action's
        // lists: eye1 and mouth2 are off because the action does not list them.
        Assert.Equal(new[] { false, true, true, false }, new[] { eye1, eye2, mouth1, mouth2 }.Select(g => g.activeSelf));

        var previewEye = Obj("previewEye");
        var preview = Obj("Preview", false).AddComponent<ExpressionManager>();
        preview.eyes.AddRange(new[] { previewEye, eye2 });
        preview.others.Add(eye1);
        // The preview runs against a separate manager on an inactive object. Its unlisted eye
        // previewEye is turned off while eye2, which the action lists, stays on. eye1 sits in the
        // preview's others list and was already off after the execution above.
        action.PreviewInScene(preview);
        Assert.False(previewEye.activeSelf);
        Assert.True(eye2.activeSelf);
        Assert.False(eye1.activeSelf);
    }

    [Fact]
    public void ObjectControl_RegisteredById_SpriteVisibleAnimationSpeed()
    {
        var ctx = Context();
        var hero = Make<GameObjectController>(c =>
        {
            c.objectId = "hero";
            c.gameObject.AddComponent<SpriteRenderer>();
            c.gameObject.AddComponent<Animator>();
        });
        Make<GameObjectController>(c => c.objectId = "prop");
        // The id lookup is asserted only after one frame has run since both controllers were
        // created.
        Frame();

        Assert.Same(hero, ctx.GetObject("hero"));
        var sprite = new Sprite();
        // SetSprite writes the sprite to the SpriteRenderer and records the given id as
        // CurrentSpriteId.
        hero.SetSprite(sprite, "smile");
        Assert.Same(sprite, hero.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("smile", hero.CurrentSpriteId);

        Action<SetAnimationSpeedAction>(a => { a.targetObjectId = "hero"; a.speed = 2f; }).Execute(ctx);
        Assert.Equal(2f, hero.GetComponent<Animator>().speed);

        hero.SetVisible(false);
        Assert.False(hero.IsVisible);

        // Neither a target without an Animator nor an unknown id throws; each only logs its own
        // warning, checked below.
        Action<SetAnimationSpeedAction>(a => a.targetObjectId = "prop").Execute(ctx);
        Action<SetAnimationSpeedAction>(a => a.targetObjectId = "nobody").Execute(ctx);
        Assert.True(Logged(LogType.Warning, "'prop' にAnimatorがありません"));
        Assert.True(Logged(LogType.Warning, "objectId 'nobody' が見つかりません"));
    }

    [Fact]
    public void Layers_SwitchHidesThenShows_HideChildrenOptionallyRecursive()
    {
        var ctx = Context();
        GameObject a = Obj("a"), b = Obj("b"), c = Obj("c", false);
        // b is both hidden and shown and ends active, so hiding runs before showing. The null
        // entry in show is passed over without error.
        Action<SwitchLayerAction>(s => { s.hide.AddRange(new[] { a, b }); s.show.AddRange(new[] { b, c, null }); }).Execute(ctx);
        Assert.Equal(new[] { false, true, true }, new[] { a, b, c }.Select(g => g.activeSelf));

        var parent = Obj("parent");
        var child = Obj("child", parent: parent.transform);
        var grandchild = Obj("grandchild", parent: child.transform);
        var hide = Action<HideChildrenAction>(h => h.parents.Add(parent.transform));
        // Without recursive, only direct children are deactivated: grandchild keeps activeSelf
        // true even though it is now inactive in the hierarchy.
        hide.Execute(ctx);
        Assert.False(child.activeSelf);
        Assert.True(grandchild.activeSelf);

        // With recursive set, deeper descendants are deactivated too, while the parent itself
        // stays active.
        hide.recursive = true;
        hide.Execute(ctx);
        Assert.False(grandchild.activeSelf);
        Assert.True(parent.activeSelf);
    }

    (FadeAction fade, Image image) Fade(FadeAction.FadeMode mode, GameFlag covered, GameFlag done)
    {
        // Builds a fade over an Image on an inactive object, with a one-second ramp, a half-second
        // hold and two flashes with no peak hold or gap. onCovered sets covered and onComplete
        // sets done, so tests can observe both moments.
        var image = Obj("Overlay", false).AddComponent<Image>();
        var fade = Action<FadeAction>(f =>
        {
            f.mode = mode;
            f.target = image;
            f.duration = 1f;
            f.holdDuration = 0.5f;
            f.flashCount = 2;
            f.flashPeakHold = 0f;
            f.flashInterval = 0f;
            f.onCovered.Add(SetFlag(covered));
            f.onComplete.Add(SetFlag(done));
        });
        return (fade, image);
    }

    [Fact]
    public void Fade_InOut_CoversThenUncovers_ScaledByGameSpeed()
    {
        var ctx = Context();
        GameFlag covered = Flag("covered"), done = Flag("done");
        var (fade, image) = Fade(FadeAction.FadeMode.FadeInOut, covered, done);
        // At speed 2 every scaled duration takes half as long in real time: the 1 s ramp takes 0.5
        // s and the 0.5 s hold takes 0.25 s.
        GameSpeed.Set(2f);

        fade.Execute(ctx);
        Assert.True(image.gameObject.activeSelf);
        // The overlay is activated and made a raycast target as soon as the fade starts, so it
        // catches pointer input while covering.
        Assert.True(image.raycastTarget);
        Run(0.25f);
        // 0.25 s real is 0.5 s scaled, half of the fade-in, so alpha is near 0.5.
        Assert.InRange(image.color.a, 0.4f, 0.6f);
        Run(0.3f);
        // 0.55 s real is 1.1 s scaled, past the end of the fade-in. Alpha is therefore exactly 1,
        // and onCovered has fired while onComplete has not.
        Assert.Equal(1f, image.color.a);
        Assert.True(ctx.HasFlag(covered));
        Assert.False(ctx.HasFlag(done));

        // The fade-in ends at 0.5 s real, the hold at 0.75 s and the fade-out at 1.25 s. Once 1.35
        // s have passed, the overlay is clear, no longer a raycast target, and deactivated.
        Run(0.8f);
        Assert.True(ctx.HasFlag(done));
        Assert.Equal(0f, image.color.a);
        Assert.False(image.raycastTarget);
        Assert.False(image.gameObject.activeSelf);
    }

    [Fact]
    public void Fade_InStaysCovered_OutAndFlashEndUncovered_NoTargetWarns()
    {
        var ctx = Context();
        GameFlag covered = Flag("covered"), done = Flag("done");
        var (fadeIn, image) = Fade(FadeAction.FadeMode.FadeIn, covered, done);
        fadeIn.Execute(ctx);
        // No game speed is set here, and 1.1 s covers the one-second ramp. FadeIn fires both hooks
        // and leaves the overlay active and opaque.
        Run(1.1f);
        Assert.True(ctx.HasFlag(covered) && ctx.HasFlag(done));
        Assert.Equal(1f, image.color.a);
        Assert.True(image.gameObject.activeSelf);

        ctx.UnsetFlag(done);
        fadeIn.mode = FadeAction.FadeMode.FadeOut;
        // The same action is reused with another mode; done is cleared first so the flag proves
        // completion of this run only.
        fadeIn.Execute(ctx);
        Run(1.1f);
        Assert.True(ctx.HasFlag(done));
        Assert.False(image.gameObject.activeSelf);

        // 2 回の点滅は片道 1 秒 × 4
        ctx.UnsetFlag(done);
        fadeIn.mode = FadeAction.FadeMode.Flash;
        fadeIn.Execute(ctx);
        // 3.5 s falls short of the four one-second ramps and 4.1 s passes them. Peak hold and
        // interval are zero, so they add no time.
        Run(3.5f);
        Assert.False(ctx.HasFlag(done));
        Run(0.6f);
        Assert.True(ctx.HasFlag(done));
        Assert.False(image.gameObject.activeSelf);

        fadeIn.target = null;
        // With no target, the action only logs a warning.
        fadeIn.Execute(ctx);
        Assert.True(Logged(LogType.Warning, "target（Image）が未設定です"));
    }

    static Toggle AutoToggles(params string[] ids)
    {
        Toggle first = null;
        // The entries list is assigned through Set by field name. ToList forces the Select inside
        // the Make callback, so first already holds the first created toggle when it is returned.
        Make<AutoToggleManager>(m => Set(m, "entries", ids.Select(id =>
        {
            var toggle = Make<Toggle>();
            first ??= toggle;
            return new AutoToggleManager.Entry { id = id, toggle = toggle };
        }).ToList()));
        return first;
    }

    static (ClickCycleImageAction cycle, GameObject[] shown) Cycle(int phases, bool loop = true, int startIndex = 0)
    {
        // Each phase holds one object and all start inactive, so Shown can identify the current
        // phase by its active object.
        var objects = Enumerable.Range(0, phases).Select(i => Obj("phase" + i, false)).ToArray();
        var cycle = Action<ClickCycleImageAction>(c =>
        {
            c.loop = loop;
            c.startIndex = startIndex;
            // Every cycle built here uses the id "auto", so one toggle drives all of them.
            c.autoToggleId = "auto";
            foreach (var go in objects) c.phases.Add(new ClickCycleImageAction.Phase { objects = { go } });
        });
        return (cycle, objects);
    }

    /// <summary>
    /// Returns the index of the first active object, or -1 when none is active.
    /// </summary>
    static int Shown(GameObject[] objects) => System.Array.FindIndex(objects, g => g.activeSelf);

    [Fact]
    public void ClickCycle_ShowsPhasesInTurn_LoopsAndRunsHooks()
    {
        var ctx = Context();
        GameFlag changed = Flag("changed"), looped = Flag("looped");
        var (cycle, objects) = Cycle(3, startIndex: 1);
        // Toggle makes changed flip on every phase change, so its final value reflects the number
        // of changes by parity.
        cycle.onPhaseChangedActions.Add(SetFlag(changed, FlagOperation.Toggle));
        cycle.onLoopActions.Add(SetFlag(looped));

        cycle.Execute(ctx);
        // The first execution shows phase startIndex itself rather than advancing past it.
        Assert.Equal(1, Shown(objects));
        Assert.True(ctx.HasFlag(changed));
        cycle.Execute(ctx);
        Assert.Equal(2, Shown(objects));
        Assert.False(ctx.HasFlag(looped));
        cycle.Execute(ctx);
        // Advancing past the last phase wraps to 0 when loop is on and runs the loop hooks.
        // changed is true again after three flips.
        Assert.Equal(0, Shown(objects));
        Assert.True(ctx.HasFlag(looped));
        Assert.True(ctx.HasFlag(changed));
        Assert.Single(objects, g => g.activeSelf);
    }

    [Fact]
    public void ClickCycle_WithoutLoopStopsAtLast_AutoByToggle_StopAutoUntilClick()
    {
        var ctx = Context();
        var toggle = AutoToggles("auto");
        var (cycle, objects) = Cycle(4, loop: false);
        Frame();

        toggle.isOn = true; // 一度も実行されていなければオートは始まらない
        Run(1.5f);
        Assert.Equal(-1, Shown(objects));

        cycle.Execute(ctx);
        Assert.Equal(0, Shown(objects));
        // 1.05 s after the click is enough for one automatic advance but not two.
        Run(1.05f);
        Assert.Equal(1, Shown(objects));
        cycle.Execute(ctx); // オート中のクリックは進めない
        Assert.Equal(1, Shown(objects));

        // After StopClickCycleAutoAction, switching the toggle off and on again does not restart
        // auto for this cycle. Only the next click does, as the following Execute shows.
        Action<StopClickCycleAutoAction>(s => s.targets.Add(cycle)).Execute(ctx);
        toggle.isOn = false;
        toggle.isOn = true;
        Run(2f);
        Assert.Equal(1, Shown(objects));

        cycle.Execute(ctx);
        Assert.Equal(2, Shown(objects));
        Run(5f);
        // Without loop, auto stops on the last phase, and a further click leaves it there.
        Assert.Equal(3, Shown(objects));
        cycle.Execute(ctx);
        Assert.Equal(3, Shown(objects));
    }

    static RandomOnomatopoeiaAction Onomatopoeia(string toggleId, params GameObject[] objects)
        => Action<RandomOnomatopoeiaAction>(r => { r.objects.AddRange(objects); r.autoToggleId = toggleId; r.interval = 1f; r.intervalRandomness = 0.2f; });

    [Fact]
    public void Onomatopoeia_OneShownInScene_OverwrittenOwnerNotified_DisableHides()
    {
        var ctx = Context();
        var over = Flag("over");
        GameObject a1 = Obj("a1", false), a2 = Obj("a2", false), b1 = Obj("b1", false);
        var a = Onomatopoeia("a", a1, a2);
        a.onOverwrittenByOtherActions.Add(SetFlag(over));
        var b = Onomatopoeia("b", b1);

        a.Execute(ctx);
        // Executing shows exactly one of the action's objects.
        Assert.Single(new[] { a1, a2 }, g => g.activeSelf);
        b.Execute(ctx);
        Assert.True(b1.activeSelf);
        Assert.False(a1.activeSelf || a2.activeSelf);
        // Showing b hides every object of a and runs a's overwritten hooks, so only one
        // onomatopoeia stays visible in the scene.
        Assert.True(ctx.HasFlag(over));

        // Deactivating the action's own GameObject hides the object it was showing.
        b.gameObject.SetActive(false);
        Assert.False(b1.activeSelf);

        Onomatopoeia("c").Execute(ctx);
        // An action with no objects only warns.
        Assert.True(Logged(LogType.Warning, "objects が空です"));
    }

    [Fact]
    public void Onomatopoeia_AutoByToggle_RandomizedInterval_OneAutoOwner()
    {
        var ctx = Context();
        AutoToggles("a", "b");
        GameObject a1 = Obj("a1", false), b1 = Obj("b1", false);
        var a = Onomatopoeia("a", a1);
        var b = Onomatopoeia("b", b1);
        Frame();

        a.Execute(ctx);
        // b executes last, so b1 is the visible object when auto is turned on for a.
        b.Execute(ctx);
        AutoToggleManager.Instance.SetOn("a", true);
        // 0.75 s is too early for a's first automatic show and 1.25 s is late enough, so that show
        // falls between the two checks.
        Run(0.75f);
        Assert.True(b1.activeSelf);
        Run(0.5f);
        Assert.True(a1.activeSelf);

        // b がオートに入ると a は止まる
        AutoToggleManager.Instance.SetOn("b", true);
        // Frames step 1/60 s, as the bob timing in the animator test shows, so frame 75 is 1.25 s
        // after b went auto. By then b has shown, and a, no longer the auto owner, must stay
        // hidden for the rest of the 300 frames.
        for (int i = 0; i < 300; i++)
        {
            Frame();
            Assert.False(a1.activeSelf && i > 75);
        }
    }

    [Fact]
    public void OnomatopoeiaAnimator_PopsShakesBobs_RestoresOnDisable()
    {
        var pop = Make<OnomatopoeiaAnimator>(o =>
        {
            // The base scale of 2 and position (1, 1, 0) let the test check that the pop is
            // relative to them and that both come back on disable.
            o.transform.localScale = new Vector3(2f, 2f, 2f);
            o.transform.localPosition = new Vector3(1f, 1f, 0f);
            o.useBob = true;
        });
        var scales = new List<float> { pop.transform.localScale.x };
        for (int i = 0; i < 20; i++) { Frame(); scales.Add(pop.transform.localScale.x); }
        // scales[0] is read right after creation, before any frame, and is already well below the
        // base scale of 2.
        Assert.True(scales[0] < 1.2f);
        // The pop overshoots to between 2.3 and 2.4 and settles on exactly 2 within 20 frames.
        Assert.InRange(scales.Max(), 2.3f, 2.4f);
        Assert.Equal(2f, scales.Last());
        // Bob is a sine around the starting y with amplitude 0.1 and one cycle per second. After
        // 20 frames t is 1/3 s, giving 1 + 0.1 × sin(2π/3), about 1.087.
        Assert.Equal(1f + 0.1f * Mathf.Sin(20f / 60f * 2f * Mathf.PI), pop.transform.localPosition.y, 3);

        var shake = Make<OnomatopoeiaAnimator>(o => { o.usePop = false; o.useShake = true; });
        var offsets = new List<float>();
        for (int i = 0; i < 20; i++) { Frame(); offsets.Add(shake.transform.localPosition.x); }
        Assert.Contains(offsets, x => x != 0f);
        // Shake gives nonzero x offsets that stay within 0.05, and 0.5 s later the position is
        // back at zero.
        Assert.All(offsets, x => Assert.InRange(x, -0.05f, 0.05f));
        Run(0.5f);
        Assert.Equal(Vector3.zero, shake.transform.localPosition);

        pop.gameObject.SetActive(false);
        // Disabling in the middle of the bob puts back the starting position and scale exactly.
        Assert.Equal(new Vector3(1f, 1f, 0f), pop.transform.localPosition);
        Assert.Equal(new Vector3(2f, 2f, 2f), pop.transform.localScale);
    }

    [Fact]
    public void AutoToggles_MapIds_StopAllAutoStopsEveryAutoAndTurnsTogglesOff()
    {
        var ctx = Context();
        var toggle = AutoToggles("auto", "b");
        var changes = new List<(string, bool)>();
        AutoToggleManager.Instance.OnAutoChanged += (id, on) => changes.Add((id, on));
        var (cycle, objects) = Cycle(3);
        var (hidden, hiddenObjects) = Cycle(3);
        var ono = Onomatopoeia("b", Obj("b1", false));
        Frame();

        AutoToggleManager.Instance.SetOn("auto", true);
        // Setting the same state twice raises OnAutoChanged only once, and an unknown id reads as
        // off.
        AutoToggleManager.Instance.SetOn("auto", true);
        Assert.True(AutoToggleManager.Instance.IsOn("auto"));
        Assert.False(AutoToggleManager.Instance.IsOn("missing"));
        Assert.Same(toggle, AutoToggleManager.Instance.GetToggle("auto"));
        // Switching a toggle's isOn directly also raises OnAutoChanged with its id.
        AutoToggleManager.Instance.GetToggle("b").isOn = true;
        Assert.Equal(new[] { ("auto", true), ("b", true) }, changes);

        cycle.Execute(ctx);
        hidden.Execute(ctx);
        ono.Execute(ctx);
        // hidden's GameObject is inactive when auto is stopped, so the test also covers inactive
        // cycles.
        hidden.gameObject.SetActive(false);

        Action<StopAllAutoAction>().Execute(ctx);
        Assert.False(AutoToggleManager.Instance.IsOn("auto") || AutoToggleManager.Instance.IsOn("b"));
        // Stopping turns both toggles off, adding one off event each to the two on events.
        Assert.Equal(4, changes.Count);

        hidden.gameObject.SetActive(true);
        AutoToggleManager.Instance.SetOn("auto", true);
        AutoToggleManager.Instance.SetOn("b", true);
        // Even with auto switched back on, both cycles stay on phase 0 for 3 s. Stopped cycles,
        // including the one that was inactive, wait for a click before auto resumes.
        Run(3f);
        Assert.Equal(0, Shown(objects));
        Assert.Equal(0, Shown(hiddenObjects));

        AutoToggleManager.Instance.TurnAllOff();
        // changes holds six entries before this call: two on, two off, then two on again.
        // TurnAllOff adds one off event per id, in entry order.
        Assert.Equal(new[] { ("auto", false), ("b", false) }, changes.Skip(6));
    }
}
