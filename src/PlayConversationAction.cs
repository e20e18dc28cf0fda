// PlayConversationAction.cs
using System.Collections.Generic;
using UnityEngine;

public class PlayConversationAction : GameActionBase
{
    [Tooltip("再生する会話データ")]
    public ConversationData conversation;

    [Tooltip("会話が終わったときに実行するアクション（例：SetFlagAction）")]
    public List<GameActionBase> onFinishedActions = new List<GameActionBase>();

    public override void Execute(GameContext context)
    {
        if (ConversationPlayer.Instance == null)
        {
            Debug.LogWarning("[PlayConversationAction] ConversationPlayer が見つかりません");
            return;
        }

        // Returns as soon as playback starts; the finish actions run later, when the player calls
        // back, in list order with empty slots skipped.
        ConversationPlayer.Instance.Play(conversation, () =>
        {
            // Reads GameContext.Instance at finish time rather than reusing the context passed to
            // Execute.
            var ctx = GameContext.Instance;
            foreach (var action in onFinishedActions)
            {
                if (action != null)
                    action.Execute(ctx);
            }
        });
    }
}
