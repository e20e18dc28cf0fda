/// <summary>
/// フラグの操作方法
/// </summary>
public enum FlagOperation
{
    Set,    // 立てる
    Unset,  // 下ろす
    Toggle  // 反転する
}
