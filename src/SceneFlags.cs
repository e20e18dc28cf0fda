using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーンごとのフラグ一覧（ScriptableObject）
/// Project で右クリック > Create > Game > Scene Flags で作成
/// </summary>
[CreateAssetMenu(fileName = "SceneFlags_", menuName = "Game/Scene Flags")]
public class SceneFlags : ScriptableObject
{
    /// <summary>
    /// Only holds references; this asset never creates or removes the flag sub-assets itself.
    /// </summary>
    [Tooltip("このシーンのフラグ一覧（中身はサブアセット）")]
    public List<GameFlag> flags = new List<GameFlag>();
}
