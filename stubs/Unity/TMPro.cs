// Stand-in for Unity's TextMeshPro package (TMPro): text and input fields as data.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        /// <summary>A change raises onValueChanged.</summary>
        public string text
        {
            get { return current; }
            set
            {
                value = value ?? "";
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Typing is one command here, so a field never holds the focus between frames.</summary>
        public bool isFocused { get { return false; } }
    }
}
