// Stand-ins for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: plain
// components holding what the scripts set and read; the host shows and presses them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public override void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call?.Invoke();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class EventSystem : UIBehaviour { }
    public class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic { }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }

    public class Slider : Selectable
    {
        float current;

        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;

        /// <summary>Kept within minValue..maxValue; a change calls onValueChanged, which the scene wires.</summary>
        public virtual float value
        {
            get { return current; }
            set
            {
                value = Mathf.Max(minValue, Mathf.Min(maxValue, value));
                if (current == value) return;
                current = value;
                onValueChanged.Invoke();
            }
        }

        /// <summary>
        /// Listeners get no value here, while Unity's Slider, Dropdown and Toggle events pass the
        /// new value to them.
        /// </summary>
        public Events.UnityEvent onValueChanged { get; set; } = new Events.UnityEvent();
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int selected;

        /// <summary>A change of the picked option calls onValueChanged, which the scene wires.</summary>
        public int value
        {
            get { return selected; }
            set
            {
                // Any int is kept, with no clamp to the option indices as Unity does.
                if (selected == value) return;
                selected = value;
                onValueChanged.Invoke();
            }
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public Events.UnityEvent onValueChanged { get; set; } = new Events.UnityEvent();
    }

    public class Toggle : Selectable
    {
        ToggleGroup toggleGroup;
        bool on;

        /// <summary>Turning one toggle of a group on turns the others off; a change calls onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                bool changed = on != value;
                on = value;
                // The other toggles are turned off without calling their onValueChanged, unlike
                // Unity, where each switched-off toggle raises it.
                if (value && toggleGroup != null)
                    foreach (Toggle other in toggleGroup.toggles.ToList())
                        if (other != this) other.on = false;
                if (changed) onValueChanged.Invoke();
            }
        }

        public Events.UnityEvent onValueChanged { get; set; } = new Events.UnityEvent();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                toggleGroup?.toggles.Add(this);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();

        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t && t.isOn).ToList(); }
    }
}
