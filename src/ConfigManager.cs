/*
 * Keeps user audio settings in a ConfigData saved under a single ES3 key and pushes them to two
 * exposed AudioMixer parameters. The first instance becomes a singleton that survives scene loads,
 * and it loads and applies the stored values in Awake. Later duplicates destroy themselves. The
 * setters change only memory and the mixer, so Save must be called to persist anything.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class ConfigData
{
    public float bgmVolume = 1f;
    public float voiceVolume = 1f;
}

/// <summary>
/// ユーザー設定を管理（ES3でローカル保存）
/// </summary>
public class ConfigManager : MonoBehaviour
{
    public static ConfigManager Instance { get; private set; }

    [Header("Audio Mixer")]
    [SerializeField] AudioMixer audioMixer;

    // アプリ内での現在設定値
    public ConfigData Current { get; private set; } = new ConfigData();

    const string KeyConfig = "config";
    const string BgmParam  = "BGMExposedParam";
    const string VoiceParam = "VoiceExposedParam";
    const float MinDb = -80f;

    void Awake()
    {
        // A duplicate is destroyed before Load runs, so only the surviving instance reads or
        // applies settings.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        Load();
        ApplyAll();
    }

    /// <summary>ES3に保存</summary>
    public void Save()
    {
        ES3.Save(KeyConfig, Current);
        Debug.Log("[ConfigManager] 設定を保存しました");
    }

    /// <summary>ES3から読み込み</summary>
    public void Load()
    {
        // When the key is absent, the fresh ConfigData given as the default is used, so both
        // volumes start at 1.
        Current = ES3.Load(KeyConfig, new ConfigData());
        Debug.Log($"[ConfigManager] 設定を読み込みました BGM:{Current.bgmVolume} Voice:{Current.voiceVolume}");
    }

    /// <summary>BGM音量を設定</summary>
    public void SetBgmVolume(float value)
    {
        Current.bgmVolume = value;
        audioMixer.SetFloat(BgmParam, ToDecibel(value));
    }

    /// <summary>ボイス音量を設定</summary>
    public void SetVoiceVolume(float value)
    {
        Current.voiceVolume = value;
        audioMixer.SetFloat(VoiceParam, ToDecibel(value));
    }

    /// <summary>現在設定を反映</summary>
    public void ApplyAll()
    {
        SetBgmVolume(Current.bgmVolume);
        SetVoiceVolume(Current.voiceVolume);
    }

    /// <summary>0〜1 を dB に変換</summary>
    float ToDecibel(float volume)
    {
        // Zero or less maps to -80 dB, since a logarithm of zero would give negative infinity.
        if (volume <= 0f) return MinDb;
        // The 0.7 factor flattens the usual 20·log10 curve. A volume of 1 gives 0 dB, 0.5 gives
        // about -4.2 dB and 0.1 gives -14 dB. The 0.0001 floor caps small positive values at -56
        // dB.
        return Mathf.Log10(Mathf.Max(volume, 0.0001f)) * 20f * 0.7f;
    }
}
