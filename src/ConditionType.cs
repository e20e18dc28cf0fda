/// <summary>
/// 条件のフラグの組み合わせ方
/// </summary>
public enum ConditionType
{
    And,  // すべて一致
    Or    // どれか1つ一致
}
