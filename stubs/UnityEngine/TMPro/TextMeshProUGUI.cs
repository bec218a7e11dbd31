// Stand-in for the TextMeshPro package (namespace TMPro): a text component holding its string.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
