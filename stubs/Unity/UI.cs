// Stand-in for Unity (UnityEngine.UI): the UI controls as data; Host renders them as text and its
// commands click, type, toggle and select.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic { }

    public class Selectable : MonoBehaviour
    {
        Image targetImage;

        public bool interactable { get; set; } = true;

        /// <summary>The Image it tints: the one set, else the Image on its own object.</summary>
        public Image image
        {
            get { return targetImage != null ? targetImage : GetComponent<Image>(); }
            set { targetImage = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        ToggleGroup inGroup;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return inGroup; }
            set { inGroup?.toggles.Remove(this); inGroup = value; inGroup?.toggles.Add(this); }
        }

        /// <summary>
        /// A change raises onValueChanged. In a group, switching on switches the others off, and the
        /// last one on stays on (Unity's default, allowSwitchOff false).
        /// </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (group != null && (on || !group.toggles.Any(t => t.on)))
                {
                    on = true;
                    foreach (var t in group.toggles.ToArray()) if (t != this) t.isOn = false;
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int current;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Kept within the options; setting the current value raises nothing.</summary>
        public int value
        {
            get { return current; }
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<string> options) { this.options.AddRange(options.Select(o => new OptionData(o))); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
    }

    public class Mask : MonoBehaviour { }
}
