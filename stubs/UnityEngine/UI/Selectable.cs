// Stand-in for the Unity engine's UI controls (not Unity's code): Selectable, Button, Toggle,
// Slider and Scrollbar keep their state and take the pointer events that the host sends. A control
// reacts only when it is active and interactable; a CanvasGroup above it with interactable false
// makes it not interactable. Transitions (tint, sprite swap) draw nothing. The state is in fields,
// which Instantiate copies (the events' listeners are not copied).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        protected enum SelectionState { Normal, Pressed }

        bool _Interactable = true;
        ColorBlock _Colors = new ColorBlock { normalColor = Color.white };

        public bool interactable { get { return _Interactable; } set { _Interactable = value; } }

        public ColorBlock colors { get { return _Colors; } set { _Colors = value; } }

        /// <summary>Interactable, and no CanvasGroup above it forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        // Pressing, selecting and the state transitions only change how the control looks, which
        // is not drawn.
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent _OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _OnClick; } set { _OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool _IsOn;
        ToggleEvent _OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return _OnValueChanged; } set { _OnValueChanged = value; } }

        /// <summary>Setting a new value calls onValueChanged with it.</summary>
        public bool isOn
        {
            get { return _IsOn; }
            set
            {
                if (_IsOn == value) return;
                _IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Flip(); }

        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float _Value;
        SliderEvent _OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return _OnValueChanged; } set { _OnValueChanged = value; } }

        /// <summary>Setting a new value calls onValueChanged with it.</summary>
        public virtual float value
        {
            get { return _Value; }
            set
            {
                if (_Value == value) return;
                _Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float _Value;

        /// <summary>The handle's position, from 0 to 1.</summary>
        public float value { get { return _Value; } set { _Value = Mathf.Clamp01(value); } }
    }
}
