/*
 * Holds the master, BGM and SE volumes in memory, persists them with ES3 under fixed settings_
 * keys, and loads them once in Awake; a second instance destroys itself. Each setter clamps its
 * value to 0..1 and saves it immediately. SaveSetting and LoadSetting reuse the same settings_
 * prefix for arbitrary values. DeleteAll removes the save file and resets the volumes to 1.
 */
using UnityEngine;

/// <summary>
/// セーブ・音量設定を管理するマネージャー
/// 例: SaveManager.Instance.SetBgmVolume(0.5f);
/// 例: SaveManager.Instance.SaveSetting("textSpeed", 2.0f);
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; private set; }

    // 音量キー
    private const string KeyMasterVolume = "settings_masterVolume";
    private const string KeyBgmVolume = "settings_bgmVolume";
    private const string KeySeVolume = "settings_seVolume";

    // 音量
    public float MasterVolume { get; private set; } = 1f;
    public float BgmVolume { get; private set; } = 1f;
    public float SeVolume { get; private set; } = 1f;

    void Awake()
    {
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
        Load();
    }

    // ── 音量 ──────────────────────────────
    public void SetMasterVolume(float value)
    {
        // Clamped before storing, so 1.5 is saved as 1 and -0.2 as 0, and the saved value always
        // matches the property.
        MasterVolume = Mathf.Clamp01(value);
        ES3.Save(KeyMasterVolume, MasterVolume);
    }

    public void SetBgmVolume(float value)
    {
        BgmVolume = Mathf.Clamp01(value);
        ES3.Save(KeyBgmVolume, BgmVolume);
    }

    public void SetSeVolume(float value)
    {
        SeVolume = Mathf.Clamp01(value);
        ES3.Save(KeySeVolume, SeVolume);
    }

    // ── カスタム設定 ──────────────────────
    public void SaveSetting<T>(string key, T value)
    {
        // The prefix puts custom keys in the same namespace as the volume keys, so a key of
        // masterVolume addresses the master volume entry.
        ES3.Save($"settings_{key}", value);
    }

    public T LoadSetting<T>(string key, T defaultValue)
    {
        return ES3.Load($"settings_{key}", defaultValue);
    }

    // ── 読み込み ──────────────────────────
    void Load()
    {
        // Each volume falls back to 1 when its key has never been saved.
        MasterVolume = ES3.Load(KeyMasterVolume, 1f);
        BgmVolume = ES3.Load(KeyBgmVolume, 1f);
        SeVolume = ES3.Load(KeySeVolume, 1f);
    }

    // ── 全データ削除 ──────────────────────
    public void DeleteAll()
    {
        ES3.DeleteFile();
        MasterVolume = 1f;
        BgmVolume = 1f;
        SeVolume = 1f;
        Debug.Log("[SaveManager] 設定を削除しました");
    }
}
