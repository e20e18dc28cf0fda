/*
 * Links a UI slider to the ConversationPlayer speed: it shows the current speed on Start, then
 * forwards each slider change to SetSpeed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class ConversationSpeedSlider : MonoBehaviour
{
    private Slider _slider;

    void Awake()
    {
        _slider = GetComponent<Slider>();
    }

    void Start()
    {
        // 起動時に現在の速度を反映
        if (ConversationPlayer.Instance != null)
            _slider.SetValueWithoutNotify(ConversationPlayer.Instance.Speed);

        // Added after the silent sync, so startup never sends the speed back to the player.
        _slider.onValueChanged.AddListener(OnChanged);
    }

    void OnDestroy()
    {
        if (_slider != null)
            _slider.onValueChanged.RemoveListener(OnChanged);
    }

    private void OnChanged(float value)
    {
        ConversationPlayer.Instance?.SetSpeed(value);
    }
}
