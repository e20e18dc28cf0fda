/*
 * Tests of the settings path: game speed through GameSpeed, two sliders and SequenceManager; audio
 * volumes through ConfigManager and AudioSettings into an AudioMixer; SaveManager clamping and
 * persistence; and scene loading by name. Restarts are simulated with Engine.Clear. The scene
 * objects go, but the data saved in the test's folder remains, so a new manager must read back
 * what the old one wrote.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : SceneTest
{
    [Fact]
    public void Speed_SetAppliedSavedAndReadBack_ThroughSlidersAndSequenceManager()
    {
        var save = Make<SaveManager>();
        GameSpeed.Set(0f);
        // A speed of 0 is raised to the lower bound 0.01 instead of stopping time.
        Assert.Equal(0.01f, GameSpeed.Multiplier);

        GameSpeed.Set(2f);
        // Apply divides by the multiplier, 4 / 2 = 2, and Set also saves the value under
        // gameSpeed.
        Assert.Equal(2f, GameSpeed.Apply(4f));
        Assert.Equal(2f, save.LoadSetting("gameSpeed", 1f));

        // 起動直後と同じく、最初の読み出しで保存値を読む
        var loaded = typeof(GameSpeed).GetField("_loaded", BindingFlags.NonPublic | BindingFlags.Static);
        // With _loaded cleared and _multiplier back at 1, the 2 read next can only come from the
        // save.
        loaded.SetValue(null, false);
        typeof(GameSpeed).GetField("_multiplier", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1f);
        Assert.Equal(2f, GameSpeed.Multiplier);

        var sequenceSlider = Make<SequenceSpeedSlider>().GetComponent<Slider>();
        Make<ConversationPlayer>();
        // A Slider's maxValue defaults to 1, so it is raised to 5 before activation to hold the 2
        // and 3 used below.
        var conversationSlider = Make<ConversationSpeedSlider>(c => c.GetComponent<Slider>().maxValue = 5f).GetComponent<Slider>();
        Frame();
        // The sequence slider does not show the multiplier itself: 2 shows as 0.6, and 0.5 maps
        // back to 1.75.
        Assert.Equal(0.6f, sequenceSlider.value, 4);
        Assert.Equal(2f, conversationSlider.value);

        sequenceSlider.value = 0.5f;
        Assert.Equal(1.75f, GameSpeed.Multiplier);
        // The conversation slider holds the multiplier directly, so 3 gives 3.
        conversationSlider.value = 3f;
        Assert.Equal(3f, GameSpeed.Multiplier);

        var manager = Make<SequenceManager>();
        // speedMultiplier writes through to GameSpeed, and ApplySpeed divides like Apply: 8 / 4 =
        // 2.
        manager.speedMultiplier = 4f;
        Assert.Equal(4f, GameSpeed.Multiplier);
        Assert.Equal(2f, manager.ApplySpeed(8f));
    }

    static ConfigManager Config(AudioMixer mixer) => Make<ConfigManager>(c => Set(c, "audioMixer", mixer));

    static float Db(AudioMixer mixer, string param)
    {
        Assert.True(mixer.GetFloat(param, out float value));
        return value;
    }

    [Fact]
    public void AudioSettings_SaveThroughConfigManager_AndSurviveRestart()
    {
        var mixer = new AudioMixer();
        var config = Config(mixer);
        Assert.Equal(0f, Db(mixer, "BGMExposedParam"));
        Slider bgm = Make<Slider>(), voice = Make<Slider>();
        Make<AudioSettings>(a => { Set(a, "bgmSlider", bgm); Set(a, "voiceSlider", voice); });
        Frame();
        // After one frame the slider is filled from the current config, full volume being 1.
        Assert.Equal(1f, bgm.value);

        bgm.value = 0f;
        voice.value = 0.5f;
        // Volume 0 maps to -80 dB and 0.5 to 14 × log10(0.5), about -4.21 dB.
        Assert.Equal(-80f, Db(mixer, "BGMExposedParam"));
        Assert.Equal(14f * Mathf.Log10(0.5f), Db(mixer, "VoiceExposedParam"), 4);

        // A new ConfigManager on a new mixer stands for a restart: the saved volumes must come
        // back and be applied to the new mixer.
        Engine.Clear();
        var restarted = new AudioMixer();
        config = Config(restarted);
        Assert.Equal(0f, config.Current.bgmVolume);
        Assert.Equal(0.5f, config.Current.voiceVolume);
        Assert.Equal(-80f, Db(restarted, "BGMExposedParam"));

        // Only the BGM slider is assigned, so the missing voice slider is reported as an error on
        // the first frame.
        Make<AudioSettings>(a => Set(a, "bgmSlider", Make<Slider>()));
        Frame();
        Assert.True(Logged(LogType.Error, "Slider が未設定です"));
    }

    [Fact]
    public void SaveManager_ClampsAndKeepsVolumesAndSettings_DeleteAllResets()
    {
        var save = Make<SaveManager>();
        // 1.3 is clamped to 1 and -1 to 0; the raw ES3 read shows volumes are stored under keys
        // prefixed with settings_.
        save.SetMasterVolume(1.3f);
        save.SetBgmVolume(-1f);
        save.SetSeVolume(0.4f);
        save.SaveSetting("textSpeed", 2.5f);
        Assert.Equal(1f, save.MasterVolume);
        Assert.Equal(0f, ES3.Load("settings_bgmVolume", 1f));

        Engine.Clear();
        // A new SaveManager after Clear reads every value back, and SaveSetting uses the same key
        // prefix.
        save = Make<SaveManager>();
        Assert.Equal(1f, save.MasterVolume);
        Assert.Equal(0f, save.BgmVolume);
        Assert.Equal(0.4f, save.SeVolume);
        Assert.Equal(2.5f, save.LoadSetting("textSpeed", 1f));
        Assert.Equal(2.5f, ES3.Load("settings_textSpeed", 0f));

        // DeleteAll clears both saved and current values, so each falls back to its default of 1.
        save.DeleteAll();
        Assert.Equal(1f, save.BgmVolume);
        Assert.Equal(1f, save.LoadSetting("textSpeed", 1f));
        Assert.Equal(1f, ES3.Load("settings_bgmVolume", 1f));
    }

    [Fact]
    public void SceneLoadButton_LoadsNamedScene_EmptyNameWarns()
    {
        var button = Make<SceneLoadButton>();
        button.LoadScene("Title");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);

        // An empty name is refused with a warning, and the active scene stays Title.
        button.LoadScene("");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.True(Logged(LogType.Warning, "シーン名が未指定です"));
    }
}
