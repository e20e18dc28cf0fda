/*
 * Runs its list of game actions in order against the shared GameContext, either on a left click or
 * when Execute is called directly, and then raises the Executed event from RunnerBase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ActionRunner : RunnerBase, IPointerClickHandler
{
    [Tooltip("実行するアクションを上から順に追加する")]
    public List<GameActionBase> actions = new List<GameActionBase>();

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        if (IsInputBlocked) SetInputBlocked(false);
        Execute();
    }

    public void Execute()
    {
        var context = GameContext.Instance;
        if (context == null)
        {
            Debug.LogError("[ActionRunner] GameContext が見つかりません");
            return;
        }

        foreach (var action in actions)
        {
            if (action == null) continue;
            action.Execute(context);
        }

        // Executed fires after every run that found a GameContext, even with an empty list, but
        // not when the context was missing.
        RaiseExecuted();
    }
}
