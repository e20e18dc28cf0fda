/*
 * Asset holding an ordered list of lines, each made of text plus the index of the bubble it
 * appears in. ConversationPlayer reads the lines from top to bottom.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 会話シーケンス。
/// 行ごとにフキダシ（bubbleIndex）へセリフを割り当て、順に表示・切替する
/// </summary>
[CreateAssetMenu(fileName = "Conversation_", menuName = "Game/Conversation")]
public class ConversationData : ScriptableObject
{
    [System.Serializable]
    public class Line
    {
        [TextArea(1, 3)]
        [Tooltip("表示するセリフ")]
        public string text;

        [Tooltip("表示するフキダシの index（DialogueManager の bubbles）")]
        public int bubbleIndex;
    }

    [Tooltip("上から順に表示されるセリフ一覧")]
    public List<Line> lines = new List<Line>();
}
