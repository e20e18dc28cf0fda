using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Unity の代わりに、シーンをコードで組み立ててフレームを回し、入力を届ける起動例。
/// 標準入力から 1 行ずつ: click NAME / rightclick NAME / hold NAME SECONDS /
/// drag NAME DX DY / wait SECONDS / quit
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;
    static readonly List<GameObject> s_objects = new List<GameObject>();

    public static void Main()
    {
        BuildScene();
        Engine.Step(FrameTime); // 最初のフレームで Start が走る
        Print();

        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) continue;
            Console.WriteLine("> " + line);
            Run(args);
            Print();
        }
    }

    // エディタのシーンが持つ内容：オブジェクト、コンポーネント、Inspector の値
    static void BuildScene()
    {
        var full = ScriptableObject.CreateInstance<GameFlag>();
        full.name = "BarFull";
        var talk = ScriptableObject.CreateInstance<ConversationData>();
        talk.lines.Add(new ConversationData.Line { text = "いっぱいに\nなった！", bubbleIndex = 0 });
        talk.lines.Add(new ConversationData.Line { text = "よくできました", bubbleIndex = 1 });

        Obj("GameContext").AddComponent<GameContext>();
        Obj("SequenceManager").AddComponent<SequenceManager>();
        Obj("SaveManager").AddComponent<SaveManager>();
        Engine.SetField(Obj("ConfigManager").AddComponent<ConfigManager>(), "audioMixer", new AudioMixer());

        var bar = Obj("LoveBar").AddComponent<Slider>();
        var statusBars = Obj("StatusBars");
        var setFull = statusBars.AddComponent<SetFlagAction>();
        setFull.flag = full;
        Engine.SetField(statusBars.AddComponent<StatusBarManager>(), "entries", new List<StatusBarEntry>
        {
            new StatusBarEntry { statusId = "love", slider = bar, maxValue = 100f, onMaxActions = { new TimedAction { action = setFull } } },
        });

        var dialogue = Obj("Dialogue");
        var bubbles = new List<DialogueManager.Bubble>();
        foreach (var type in new[] { DialogueManager.BubbleType.Self, DialogueManager.BubbleType.Other })
        {
            var root = Obj(type + "Bubble", dialogue.transform);
            bubbles.Add(new DialogueManager.Bubble { type = type, root = root, verticalText = root.AddComponent<TMPVerticalText>() });
        }
        Engine.SetField(dialogue.AddComponent<DialogueManager>(), "bubbles", bubbles);
        Obj("ConversationPlayer").AddComponent<ConversationPlayer>();

        var button = Obj("Button");
        button.AddComponent<Image>();
        var change = button.AddComponent<ChangeStatusAction>();
        change.statusId = "love";
        change.amount = 25f;
        button.AddComponent<ActionRunner>().actions.Add(change);
        var label = Obj("ButtonLabel", button.transform).AddComponent<TMPro.TMP_Text>();
        Engine.SetField(button.AddComponent<ButtonState>(), "targetText", label);

        var reward = Obj("Reward");
        var visibility = Obj("Visibility").AddComponent<VisibilityGroupController>();
        visibility.entries.Add(new VisibilityGroupController.Entry { target = reward });
        visibility.entries[0].showCondition.flagIds.Add(full);

        var triggerObj = Obj("FlagTrigger");
        var trigger = triggerObj.AddComponent<FlagTriggerRunner>();
        trigger.condition.flagIds.Add(full);
        var play = triggerObj.AddComponent<PlayConversationAction>();
        play.conversation = talk;
        trigger.actions.Add(play);

        // 値を入れ終えてから起こす（Awake / OnEnable）。子は親に従う
        foreach (var go in s_objects.Where(o => o.transform.parent == null)) go.SetActive(true);
    }

    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        else go.SetActive(false);
        s_objects.Add(go);
        return go;
    }

    static void Run(string[] args)
    {
        var pointer = new PointerEventData { position = new Vector2(960f, 540f) };
        var target = args.Length > 1 ? s_objects.FirstOrDefault(o => o.name == args[1]) : null;
        if (args[0] == "wait" && args.Length > 1) { Engine.Run(float.Parse(args[1])); return; }
        if (target == null) { Console.WriteLine("  対象が見つかりません / unknown command or object"); return; }

        switch (args[0])
        {
            case "click":
            case "rightclick":
                pointer.button = args[0] == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right;
                Deliver<IPointerClickHandler>(target, h => h.OnPointerClick(pointer));
                break;
            case "hold" when args.Length > 2:
                Deliver<IPointerDownHandler>(target, h => h.OnPointerDown(pointer));
                Engine.Run(float.Parse(args[2]));
                Deliver<IPointerUpHandler>(target, h => h.OnPointerUp(pointer));
                break;
            case "drag" when args.Length > 3:
                Deliver<IBeginDragHandler>(target, h => h.OnBeginDrag(pointer));
                pointer.position += new Vector2(float.Parse(args[2]), float.Parse(args[3]));
                Deliver<IDragHandler>(target, h => h.OnDrag(pointer));
                Deliver<IEndDragHandler>(target, h => h.OnEndDrag(pointer));
                break;
            default:
                Console.WriteLine("  不明なコマンドです / unknown command");
                return;
        }
        Engine.Step(FrameTime);
    }

    // イベントシステムと同じく、レイキャストを通さないものには届けない
    static void Deliver<T>(GameObject target, Action<T> send)
    {
        var group = target.GetComponent<CanvasGroup>();
        var collider = target.GetComponent<Collider2D>();
        if (!target.activeInHierarchy || (group != null && !group.blocksRaycasts) || (collider != null && !collider.enabled))
        {
            Console.WriteLine($"  {target.name} には届きません");
            return;
        }
        foreach (var handler in target.GetComponents<T>()) send(handler);
    }

    // いまシーンに見えているもの
    static void Print()
    {
        foreach (var slider in Object.FindObjectsByType<Slider>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            Console.WriteLine($"  bar {slider.name}: {slider.value}/{slider.maxValue}");
        Console.WriteLine("  flags: " + string.Join(", ", GameContext.Instance.Flags.Select(f => f.name)));
        foreach (var text in Object.FindObjectsByType<TMPVerticalText>(FindObjectsSortMode.None))
            Console.WriteLine($"  bubble {text.name}: {text.text.Replace("\n", " / ")}");
        Console.WriteLine("  active: " + string.Join(", ", s_objects.Where(o => o.activeInHierarchy).Select(o => o.name)));
    }
}
