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
        public virtual float value { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public int value { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
    }

    public class Toggle : Selectable
    {
        ToggleGroup toggleGroup;

        public bool isOn { get; set; }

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
