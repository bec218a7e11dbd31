// Stand-in for Unity's UnityEngine.UI.Dropdown: options, value with onValueChanged, caption text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText
        {
            get
            {
                // An unset caption is made on first read as a child named Label, while Unity's
                // getter returns null; Unity's setter also calls RefreshShownValue, which this one
                // does not.
                if (m_CaptionText == null) m_CaptionText = CreateChild<Text>("Label");
                return m_CaptionText;
            }
            set { m_CaptionText = value; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            var data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            captionText.text = data != null && data.text != null ? data.text : "";
        }
    }
}
