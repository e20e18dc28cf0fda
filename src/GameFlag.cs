/*
 * An empty asset type whose instances serve as flags, told apart by asset identity.
 */
using UnityEngine;

// フラグアセットの定義
public class GameFlag : ScriptableObject
{
    [Tooltip("エディタ用メモ（任意・動作には影響しない）")]
    [TextArea] public string memo;
}
