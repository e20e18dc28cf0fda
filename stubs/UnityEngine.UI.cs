// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): only the
// members the game's scripts call, written from those callers. Nothing is drawn; input reaches the
// handler interfaces when a host (a test or the example) calls them.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    // 値は常に min〜max に収まる。変化したときだけ onValueChanged
    public class Slider : MonoBehaviour
    {
        float _min, _max = 1f, _value;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float minValue { get => _min; set { _min = value; _value = Mathf.Clamp(_value, _min, _max); } }
        public float maxValue { get => _max; set { _max = value; _value = Mathf.Clamp(_value, _min, _max); } }

        public float value
        {
            get => _value;
            set
            {
                float clamped = Mathf.Clamp(value, _min, _max);
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp(input, _min, _max);
    }

    public class Toggle : MonoBehaviour
    {
        bool _isOn;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
