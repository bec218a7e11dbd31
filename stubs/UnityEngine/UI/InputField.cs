// Stand-in for Unity's UnityEngine.UI.InputField: text with onValueChanged/onEndEdit, no editing UI.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected Text m_Placeholder;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                // 单行输入：去掉换行与制表符，与 Unity 默认 SingleLine 一致
                string v = (value ?? "").Replace("\0", "").Replace("\n", "").Replace("\t", "");
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public Graphic placeholder
        {
            get
            {
                // An unset placeholder is made on first read as a Text child named Placeholder,
                // while Unity's getter returns null.
                if (m_Placeholder == null) m_Placeholder = CreateChild<Text>("Placeholder");
                return m_Placeholder;
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }
    }
}
