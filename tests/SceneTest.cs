/*
 * Base class for the scene tests. Each test instance clears the engine, points persistent data at
 * its own temporary folder, resets game speed to 1 and records every log message, then undoes this
 * in Dispose. The static helpers build components the way scene loading does, filling fields while
 * the object is still inactive. They also wrap common fixtures such as contexts, flags, actions,
 * status bars, dialogue bubbles and conversations. Frame and Run advance time through Engine, for
 * effects that appear on a step or after a wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// テストごとに空のシーンと一時的な保存先から始める
public abstract class SceneTest : IDisposable
{
    protected readonly List<(string text, LogType type)> Logs = new List<(string, LogType)>();
    /// <summary>
    /// A GUID in N format gives each test instance a fresh folder, so values saved by one test do
    /// not reach the next.
    /// </summary>
    readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Engine, GameSpeed and the log event are static and shared, which is why parallel tests are
    /// turned off; each reset here clears what an earlier test may have left, such as a saved
    /// speed.
    /// </summary>
    protected SceneTest()
    {
        Engine.Clear();
        Engine.persistentDataPath = _dataPath;
        GameSpeed.Set(1f);
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        // The event is static, so without unsubscribing a finished instance would keep collecting
        // logs from later tests.
        Application.logMessageReceived -= OnLog;
        Engine.Clear();
        // Directory.Delete throws on a missing path, and the folder exists only if something was
        // written to it.
        if (Directory.Exists(_dataPath)) Directory.Delete(_dataPath, true);
    }

    void OnLog(string text, string stackTrace, LogType type) => Logs.Add((text, type));

    /// <summary>
    /// Matches on type and substring, so a test can check the fixed part of a message that also
    /// contains ids or names.
    /// </summary>
    protected bool Logged(LogType type, string part) => Logs.Exists(l => l.type == type && l.text.Contains(part));

    // 非アクティブで作り、Inspector の値を入れてから起こす（シーン読み込みと同じ順）
    protected static T Make<T>(Action<T> setup = null, Transform parent = null) where T : Component, new()
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent);
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Unlike Make, no component is added, and the parent is set before the active state.
    /// </summary>
    protected static GameObject Obj(string name, bool active = true, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    protected static GameContext Context() => Make<GameContext>();

    protected static GameFlag Flag(string name)
    {
        var flag = ScriptableObject.CreateInstance<GameFlag>();
        flag.name = name;
        return flag;
    }

    protected static T Action<T>(Action<T> setup = null) where T : GameActionBase, new() => Make(setup);

    protected static SetFlagAction SetFlag(GameFlag flag, FlagOperation op = FlagOperation.Set)
        => Action<SetFlagAction>(a => { a.flag = flag; a.operation = op; });

    /// <summary>
    /// Calls every pointer click handler on the target's GameObject directly, with an event
    /// carrying only the button, so no EventSystem or raycast is involved.
    /// </summary>
    protected static void Click(Component target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        foreach (var h in target.GetComponents<IPointerClickHandler>())
            h.OnPointerClick(new PointerEventData { button = button });
    }

    /// <summary>
    /// One engine step of 1/60 s, about 0.0167 s.
    /// </summary>
    protected static void Frame() => Engine.Step(1f / 60f);

    protected static void Run(float seconds) => Engine.Run(seconds);

    // フキダシごとに TMPVerticalText と Image を持つ DialogueManager
    protected static List<DialogueManager.Bubble> Bubbles(params DialogueManager.BubbleType[] types)
    {
        var bubbles = new List<DialogueManager.Bubble>();
        foreach (var type in types)
        {
            var root = Obj(type.ToString());
            // Each bubble gets its own root named after its type, and the Image and
            // TMPVerticalText are added to that root.
            bubbles.Add(new DialogueManager.Bubble { type = type, root = root, image = root.AddComponent<UnityEngine.UI.Image>(), verticalText = root.AddComponent<TMPVerticalText>() });
        }
        // The list goes into the private bubbles field before activation, and the same list is
        // returned so tests can inspect each bubble.
        Make<DialogueManager>(m => Set(m, "bubbles", bubbles));
        return bubbles;
    }

    /// <summary>
    /// The entries are copied into a new list and written to the private entries field before the
    /// manager wakes.
    /// </summary>
    protected static StatusBarManager Bars(params StatusBarEntry[] entries)
        => Make<StatusBarManager>(m => Set(m, "entries", new List<StatusBarEntry>(entries)));

    protected static ConversationData Conversation(params (int bubble, string text)[] lines)
    {
        var data = ScriptableObject.CreateInstance<ConversationData>();
        foreach (var (bubble, text) in lines) data.lines.Add(new ConversationData.Line { bubbleIndex = bubble, text = text });
        return data;
    }

    /// <summary>
    /// Writes a field by name through Engine.SetField, which is how private serialized fields such
    /// as bubbles and entries are filled.
    /// </summary>
    protected static void Set(object target, string field, object value) => Engine.SetField(target, field, value);
}
