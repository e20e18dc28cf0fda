/*
 * Runs its actions once when the pointer is held on the object for holdDuration seconds, filling
 * an optional indicator image as the hold progresses. Pointer down starts the timer, Update
 * advances it each frame, and pointer up cancels, so releasing early runs nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoldActionRunner : RunnerBase, IPointerDownHandler, IPointerUpHandler
{
    [Tooltip("長押しと判定する秒数")]
    public float holdDuration = 1f;

    [Tooltip("実行するアクション一覧")]
    public List<GameActionBase> actions = new List<GameActionBase>();

    [Tooltip("長押し中にエフェクトとして表示するUI（任意）")]
    public GameObject holdIndicator;

    private bool _isHolding = false;
    private float _holdTimer = 0f;
    /// <summary>
    /// Blocks repeats within one press; it is cleared only by the next pointer down.
    /// </summary>
    private bool _executed = false;

    private void Update()
    {
        if (!_isHolding) return;

        // Uses Time.deltaTime, so the hold is measured in scaled time.
        _holdTimer += Time.deltaTime;

        // インジケーターを更新
        if (holdIndicator != null)
        {
            var image = holdIndicator.GetComponent<Image>();
            if (image != null)
                image.fillAmount = Mathf.Clamp01(_holdTimer / holdDuration);
        }

        // 指定秒数を超えたら実行
        if (!_executed && _holdTimer >= holdDuration)
        {
            _executed = true;
            ExecuteActions();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isHolding = true;
        _holdTimer = 0f;
        _executed = false;

        if (holdIndicator != null)
            holdIndicator.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isHolding = false;
        _holdTimer = 0f;

        if (holdIndicator != null)
            holdIndicator.SetActive(false);
    }

    private void ExecuteActions()
    {
        var context = GameContext.Instance;
        if (context == null)
        {
            Debug.LogError("[HoldActionRunner] GameContext が見つかりません");
            return;
        }

        foreach (var action in actions)
        {
            if (action == null) continue;
            action.Execute(context);
        }

        RaiseExecuted();
    }
}
