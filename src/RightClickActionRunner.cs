/*
 * Runs its actions against GameContext on a right click, first clearing any input block, then
 * raises Executed; other buttons are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class RightClickActionRunner : RunnerBase, IPointerClickHandler
{
    [Tooltip("実行するアクション一覧")]
    public List<GameActionBase> actions = new List<GameActionBase>();

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Right) return;

        if (IsInputBlocked) SetInputBlocked(false);

        var context = GameContext.Instance;
        if (context == null)
        {
            Debug.LogError("[RightClickActionRunner] GameContext が見つかりません");
            return;
        }

        foreach (var action in actions)
        {
            if (action == null) continue;
            action.Execute(context);
        }

        // Raised even when the list is empty, but not when GameContext is missing.
        RaiseExecuted();
    }
}
