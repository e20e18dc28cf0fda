/*
 * Turns a completed drag into one of four directions and runs the action lists configured for that
 * direction whose minimum distance the drag reached. Direction and distance come from the straight
 * line between the press point and the last drag point, not the path taken. The object can
 * optionally follow the pointer meanwhile, and Executed is raised only if at least one entry ran.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One inspector row: a direction, a pixel threshold and the actions to run; several rows may share
/// a direction.
/// </summary>
[System.Serializable]
public class DragActionEntry
{
    [Tooltip("ドラッグ方向")]
    public DragDirection direction;

    [Tooltip("認識する最小ドラッグ距離（ピクセル）")]
    public float minDistance = 100f;

    [Tooltip("実行するアクション一覧")]
    public List<GameActionBase> actions = new List<GameActionBase>();
}

public class DragActionRunner : RunnerBase, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Tooltip("方向ごとのアクション設定")]
    public List<DragActionEntry> dragEntries = new List<DragActionEntry>();

    [Tooltip("ドラッグ中にオブジェクトを動かすか")]
    public bool moveWithDrag = false;

    private Vector2 _dragStartPos;
    private Vector2 _lastPointerPos;
    /// <summary>
    /// Offset in screen pixels from the drag start to the latest pointer position, read at drag
    /// end.
    /// </summary>
    private Vector2 _dragDelta;
    private bool _isDragging = false;

    // ドラッグ開始時
    public void OnBeginDrag(PointerEventData eventData)
    {
        _dragStartPos = eventData.position;
        _lastPointerPos = eventData.position;
        _dragDelta = Vector2.zero;
        _isDragging = true;
    }

    // ドラッグ中
    public void OnDrag(PointerEventData eventData)
    {
        if (!_isDragging) return;

        _dragDelta = eventData.position - _dragStartPos;

        // オブジェクトを動かす処理（インスペクターでONの場合のみ）
        if (moveWithDrag)
        {
            // Uses the pointer's frame-to-frame movement converted to world units through the main
            // camera, dropping Z so the object stays on its plane.
            Vector3 worldDelta = Camera.main.ScreenToWorldPoint(eventData.position)
                - Camera.main.ScreenToWorldPoint(_lastPointerPos);
            transform.position += new Vector3(worldDelta.x, worldDelta.y, 0f);
            // 移動用の前回位置を更新（_dragStartPos は開始位置のまま）
            _lastPointerPos = eventData.position;
        }
    }

    // ドラッグ終了時
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_isDragging) return;
        _isDragging = false;

        var direction = GetDragDirection(_dragDelta);
        if (direction == null) return;

        ExecuteActions(direction.Value, _dragDelta.magnitude);
    }

    // ドラッグ量から方向を判定する
    private DragDirection? GetDragDirection(Vector2 delta)
    {
        // 微小な動きは無視
        if (delta.magnitude < 1f) return null;

        // Example: delta (120, -50) gives absX 120 > absY 50, so Right; a tie such as (60, 60)
        // falls to the vertical branch and gives Up.
        float absX = Mathf.Abs(delta.x);
        float absY = Mathf.Abs(delta.y);

        if (absX > absY)
            return delta.x > 0 ? DragDirection.Right : DragDirection.Left;
        else
            return delta.y > 0 ? DragDirection.Up : DragDirection.Down;
    }

    // 条件に合うアクションを実行する
    private void ExecuteActions(DragDirection direction, float distance)
    {
        var context = GameContext.Instance;
        if (context == null)
        {
            Debug.LogError("[DragActionRunner] GameContext が見つかりません");
            return;
        }

        bool anyExecuted = false;

        foreach (var entry in dragEntries)
        {
            if (entry.direction != direction) continue;
            // Example: a Right drag of magnitude 130 runs a Right entry with minDistance 100 but
            // skips one with 150, logging the shortfall.
            if (distance < entry.minDistance)
            {
                Debug.Log($"[DragActionRunner] 距離不足: {distance:F0} / {entry.minDistance:F0}");
                continue;
            }

            anyExecuted = true;
            foreach (var action in entry.actions)
            {
                if (action == null) continue;
                action.Execute(context);
            }
        }

        if (anyExecuted)
            RaiseExecuted();
    }
}
