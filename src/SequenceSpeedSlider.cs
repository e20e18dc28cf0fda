/*
 * Maps the slider's 0–1 range linearly onto minSpeed..maxSpeed and writes the result to GameSpeed
 * on every change. At Start it places the slider from the current multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スライダーの値からシーケンス再生速度を直接セットする。
/// 値は GameSpeed に渡す
/// </summary>
[RequireComponent(typeof(Slider))]
public class SequenceSpeedSlider : MonoBehaviour
{
    [Tooltip("スライダー最小値に対応する速度倍率")]
    public float minSpeed = 0.5f;

    [Tooltip("スライダー最大値に対応する速度倍率")]
    public float maxSpeed = 3f;

    private Slider _slider;

    private void Start()
    {
        _slider = GetComponent<Slider>();

        _slider.minValue = 0f;
        _slider.maxValue = 1f;
        // For example, with a min of 0.5, a max of 3 and a multiplier of 1, the slider starts at
        // 0.2. InverseLerp clamps, so an out-of-range multiplier puts the slider at an end. The
        // listener is added afterwards, so this assignment does not write back.
        _slider.value    = Mathf.InverseLerp(minSpeed, maxSpeed, GameSpeed.Multiplier);

        _slider.onValueChanged.AddListener(OnSliderChanged);
    }

    private void OnSliderChanged(float value)
    {
        GameSpeed.Set(Mathf.Lerp(minSpeed, maxSpeed, value));
    }

    private void OnDestroy()
    {
        if (_slider != null)
            _slider.onValueChanged.RemoveListener(OnSliderChanged);
    }
}
