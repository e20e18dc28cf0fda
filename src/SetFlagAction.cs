/*
 * Applies one FlagOperation to one GameFlag through the GameContext.
 */
using UnityEngine;

/// <summary>
/// ゲームフラグを設定する
/// </summary>
public class SetFlagAction : GameActionBase
{
    public GameFlag flag;
    public FlagOperation operation;

    public override void Execute(GameContext context)
    {
        // Only Set, Unset and Toggle are handled; any other operation value leaves the flag
        // untouched.
        switch (operation)
        {
            case FlagOperation.Set:
                context.SetFlag(flag);
                break;

            case FlagOperation.Unset:
                context.UnsetFlag(flag);
                break;

            case FlagOperation.Toggle:
                context.ToggleFlag(flag);
                break;
        }
    }
}
