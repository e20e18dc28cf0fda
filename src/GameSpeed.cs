/*
 * Global speed multiplier, loaded lazily from SaveManager on first read and saved on every Set; it
 * never goes below 0.01.
 */
using UnityEngine;

// ゲーム全体の速度倍率
// 値は SaveManager 経由で保存される
public static class GameSpeed
{
    private const string Key = "gameSpeed";

    private static bool  _loaded     = false;
    private static float _multiplier = 1f;

    public static float Multiplier
    {
        get
        {
            // If SaveManager is absent, the in-memory value is returned and loading is retried on
            // a later read.
            if (!_loaded && SaveManager.Instance != null)
            {
                _multiplier = SaveManager.Instance.LoadSetting<float>(Key, _multiplier);
                _loaded     = true;
            }
            return Mathf.Max(_multiplier, 0.01f);
        }
    }

    public static void Set(float value)
    {
        // The 0.01 floor keeps Apply from dividing by zero; example: multiplier 2 turns 3 seconds
        // into 1.5.
        _multiplier = Mathf.Max(value, 0.01f);
        _loaded     = true;
        if (SaveManager.Instance != null)
            SaveManager.Instance.SaveSetting(Key, _multiplier);
    }

    // ゲームデータとして保持している秒数を速度倍率で割って、実際の経過秒数にする
    public static float Apply(float baseDuration) => baseDuration / Multiplier;
}
