/*
 * Links two UI sliders to the ConfigManager singleton in both directions. On Start it checks its
 * references, fixes both slider ranges to 0–1 and copies the stored volumes into the sliders, then
 * attaches handlers. After that, each user change is pushed to the mixer through ConfigManager and
 * saved. ConfigManager.Instance must already be set when Start runs, or nothing is wired.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 設定UIのスライダーを ConfigManager と双方向に連携させる
/// </summary>
public class AudioSettings : MonoBehaviour
{
    [Header("UI Sliders")]
    [SerializeField] Slider bgmSlider;
    [SerializeField] Slider voiceSlider;

    void Start()
    {
        if (!ValidateReferences()) return;

        // The ranges are set before the stored values are assigned, so a stored volume is not
        // clamped to whatever range the slider had in the scene.
        SetupSliders();
        LoadAndApplyToUI();

        bgmSlider.onValueChanged.AddListener(OnBgmSliderChanged);
        voiceSlider.onValueChanged.AddListener(OnVoiceSliderChanged);
    }

    // スライダーの初期設定（0〜1）
    void SetupSliders()
    {
        bgmSlider.minValue = 0f;
        bgmSlider.maxValue = 1f;

        voiceSlider.minValue = 0f;
        voiceSlider.maxValue = 1f;
    }

    // ConfigData を読み込んでUIに反映
    void LoadAndApplyToUI()
    {
        ConfigData data = ConfigManager.Instance.Current;

        // 再帰防止のためイベント一時停止
        bgmSlider.onValueChanged.RemoveListener(OnBgmSliderChanged);
        bgmSlider.value = data.bgmVolume;
        bgmSlider.onValueChanged.AddListener(OnBgmSliderChanged);

        voiceSlider.onValueChanged.RemoveListener(OnVoiceSliderChanged);
        voiceSlider.value = data.voiceVolume;
        voiceSlider.onValueChanged.AddListener(OnVoiceSliderChanged);
    }

    // スライダー変更時
    void OnBgmSliderChanged(float value)
    {
        // Saving happens on every value change, so dragging a slider writes the config once for
        // each change event it raises.
        ConfigManager.Instance.SetBgmVolume(value);
        ConfigManager.Instance.Save();
    }

    void OnVoiceSliderChanged(float value)
    {
        ConfigManager.Instance.SetVoiceVolume(value);
        ConfigManager.Instance.Save();
    }

    // 必須参照チェック
    bool ValidateReferences()
    {
        // If either check fails, Start returns before any listener is attached and the sliders do
        // nothing.
        if (ConfigManager.Instance == null)
        {
            Debug.LogError("[AudioSettings] ConfigManager が見つかりません");
            return false;
        }

        if (bgmSlider == null || voiceSlider == null)
        {
            Debug.LogError("[AudioSettings] Slider が未設定です。Inspectorを確認してください");
            return false;
        }

        return true;
    }

    void OnDestroy()
    {
        // These null checks matter when validation failed and a slider was never assigned.
        if (bgmSlider != null)
            bgmSlider.onValueChanged.RemoveListener(OnBgmSliderChanged);

        if (voiceSlider != null)
            voiceSlider.onValueChanged.RemoveListener(OnVoiceSliderChanged);
    }
}
