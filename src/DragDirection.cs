/// <summary>
/// ドラッグ方向
/// </summary>
public enum DragDirection
{
    Up,
    Down,
    Left,
    Right
}
