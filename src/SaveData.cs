using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 1つのオブジェクトの状態
/// </summary>
[Serializable]
public class ObjectState
{
    public string currentSpriteId;   // 現在のスプライトID
    public bool visible;             // 表示/非表示
    public Vector2 position;         // 位置
}

/// <summary>
/// 保存するデータ本体
/// </summary>
[Serializable]
public class SaveData
{
    public string currentSceneId;                        // 現在のシーンID
    /// <summary>
    /// Both dictionaries start null; callers must create them before adding entries.
    /// </summary>
    public Dictionary<string, ObjectState> objectStates; // オブジェクトIDをキーに状態を保存
    public Dictionary<string, float> statusValues;       // ステータスIDをキーにステータスを保存
}
