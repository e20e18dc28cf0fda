/// <summary>
/// ステータス値としきい値の比較方法
/// </summary>
public enum CompareOperator
{
    GreaterThan,         // >
    GreaterThanOrEqual,  // >=
    LessThan,            // <
    LessThanOrEqual,     // <=
    Equal                // ==
}
