using UnityEngine;

/// <summary>
/// 抽象的なゲーム操作（クリック時に実行される動作）。
/// これを継承して個々の動作を実装する。
/// </summary>
public abstract class GameActionBase : MonoBehaviour
{
    /// <summary>
    /// エディター上の説明メモ。動作には影響しない。
    /// </summary>
    [TextArea(1, 3)]
    [Tooltip("エディター上でのメモ書き（動作には影響しない）")]
    public string editorMemo;

    /// <summary>
    /// Called once per trigger; the context is passed along to nested actions.
    /// </summary>
    public abstract void Execute(GameContext context);
}
