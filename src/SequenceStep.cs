using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーケンスの1ステップ
///
/// 実行順の仕様:
///   - actions は【同時実行】する（1ステップ内でまとめて発動）
///   - conversation は【アクションと並行に再生】し、会話の終了を待ってから
///     step の waitDuration を待って次のステップへ進む
///   - よって アクションは会話の前から始まり、会話中も進行する。
///     「その会話に反応する演出」はステップを分けずに同じステップに置ける。
/// </summary>
[Serializable]
public class SequenceStep
{
    /// <summary>
    /// When null, the step does not wait for a conversation.
    /// </summary>
    [Tooltip("このステップで再生する会話（任意）。設定すると会話が終わるまで次へ進まない")]
    public ConversationData conversation;

    /// <summary>
    /// Counted only after the conversation, if any, has finished.
    /// </summary>
    [Tooltip("次のステップまでの追加待機時間（秒）※速度で調整される。会話だけのステップは 0 でOK")]
    public float waitDuration;

    [Tooltip("このステップで同時実行するアクション一覧")]
    public List<GameActionBase> actions = new List<GameActionBase>();
}
