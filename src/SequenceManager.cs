using UnityEngine;

/// <summary>
/// 演出シーケンスの再生状態と、速度（再生・会話の倍速）を一元管理するシングルトン。
///
/// 再生状態:
///   シーケンス開始時に SetPlaying(true)、終了時に SetPlaying(false) が呼ばれる。
///   値が変わったときだけ OnPlayingChanged が飛ぶ（ボタン等のON/OFF表示向け）。
///
/// 速度:
///   倍率は <see cref="GameSpeed"/> が持つ。ステータス増加等は GameSpeed.Apply
///   で同じ倍率を使う。速度ボタン等は speedMultiplier か GameSpeed.Set を使う。
/// </summary>
public class SequenceManager : MonoBehaviour
{
    public static SequenceManager Instance { get; private set; }

    /// <summary>
    /// シーケンス再生中かどうか
    /// </summary>
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// 再生状態が変わったときに通知（true=開始, false=終了）。値が変わった時だけ発火
    /// </summary>
    public event System.Action<bool> OnPlayingChanged;

    /// <summary>
    /// ゲーム全体の速度倍率（互換用）。実体は <see cref="GameSpeed"/> で共通管理。
    /// </summary>
    public float speedMultiplier
    {
        // No state of its own: reads and writes go straight to GameSpeed, so this and
        // GameSpeed.Apply always agree.
        get => GameSpeed.Multiplier;
        set => GameSpeed.Set(value);
    }

    void Awake()
    {
        // Only the first instance is kept; later ones destroy their GameObject.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
    }

    /// <summary>
    /// 再生状態を変更する。値が変わったときだけイベント通知
    /// </summary>
    public void SetPlaying(bool isPlaying)
    {
        // Repeated calls with the same value are ignored, so listeners see each start and each end
        // once.
        if (IsPlaying == isPlaying) return;
        IsPlaying = isPlaying;
        OnPlayingChanged?.Invoke(isPlaying);
    }

    /// <summary>
    /// ベース時間に現在の速度を適用した実時間を返す（ゲーム内処理用）
    /// </summary>
    public float ApplySpeed(float baseDuration) => GameSpeed.Apply(baseDuration);
}
