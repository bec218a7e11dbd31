// Stand-in for the TextMeshPro package: only its namespace TMPro, which the main page names in a using.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.MaskableGraphic
    {
    }
}
