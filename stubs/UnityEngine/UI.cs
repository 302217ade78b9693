// Stand-in for the Unity engine's UI and event system, which cannot be had here: UI components
// hold their values and raise their events, selection sends OnDeselect / OnSelect to
// EventTriggers, and the EventSystem does the standalone input module's moves and submits.
// Nothing is drawn. Not the engine rebuilt.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }

        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    public class Selectable : Behaviour
    {
        public Navigation navigation;
        public bool interactable = true;

        public void Select()
        {
            EventSystems.EventSystem.SetSelected(gameObject);
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] float _value;

        /// <summary>Clamped to min/max; a new value raises onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] bool _isOn;

        /// <summary>A new value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (value == _isOn) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector;
    }

    /// <summary>Tracks the selected object; a change tells the old one's triggers OnDeselect, the new one's OnSelect.</summary>
    public class EventSystem : MonoBehaviour
    {
        static GameObject _selected;

        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        public GameObject currentSelectedGameObject { get { return _selected; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelected(selected);
        }

        internal static void SetSelected(GameObject selected)
        {
            if (_selected == selected) return;
            GameObject previous = _selected;
            _selected = selected;
            if (previous != null)
            {
                foreach (EventTrigger t in previous.GetComponents<EventTrigger>()) t.OnDeselect(new BaseEventData());
            }
            if (selected != null)
            {
                foreach (EventTrigger t in selected.GetComponents<EventTrigger>()) t.OnSelect(new BaseEventData());
            }
        }

        internal static void ClearSelection()
        {
            _selected = null;
        }

        /// <summary>The standalone input module's part: a new axis press moves, Submit submits.</summary>
        void Update()
        {
            if (_selected == null) return;
            Vector2 move = new Vector2(Input.AxisPress("Horizontal"), Input.AxisPress("Vertical"));
            if (move != Vector2.zero) Move(_selected, move);
            if (_selected != null && Input.GetButtonDown("Submit")) Submit(_selected);
        }

        /// <summary>OnMove to the triggers; Left/Right steps a slider a tenth, else explicit navigation.</summary>
        static void Move(GameObject selected, Vector2 move)
        {
            foreach (EventTrigger t in selected.GetComponents<EventTrigger>()) t.OnMove(new AxisEventData { moveVector = move });
            Slider slider = selected.GetComponent<Slider>();
            if (slider != null && move.y == 0)
            {
                slider.value += move.x * (slider.maxValue - slider.minValue) / 10;
                return;
            }
            Selectable current = selected.GetComponent<Selectable>();
            if (current == null || current.navigation.mode != Navigation.Mode.Explicit) return;
            Navigation nav = current.navigation;
            Selectable next = move.y > 0 ? nav.selectOnUp : move.y < 0 ? nav.selectOnDown : move.x < 0 ? nav.selectOnLeft : nav.selectOnRight;
            if (next != null) next.Select();
        }

        /// <summary>OnSubmit to the triggers, then a button clicks or a toggle flips.</summary>
        static void Submit(GameObject selected)
        {
            foreach (EventTrigger t in selected.GetComponents<EventTrigger>()) t.OnSubmit(new BaseEventData());
            Button button = selected.GetComponent<Button>();
            if (button != null) button.onClick.Invoke();
            Toggle toggle = selected.GetComponent<Toggle>();
            if (toggle != null) toggle.isOn = !toggle.isOn;
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnSubmit(BaseEventData eventData) { }
        public virtual void OnMove(AxisEventData eventData) { }
    }
}
