// Stand-in for the Unity engine's UI and event system, which cannot be had here: UI components
// hold their values, and selection sends OnDeselect / OnSelect to EventTriggers. Nothing is
// drawn. Not the engine rebuilt.
using System;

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

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        public float value;
    }

    public class Toggle : Selectable
    {
        public bool isOn;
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
