/*
 * Subscribes to OnLocalize in Awake and unsubscribes in OnDestroy. It fills the text from the key
 * on Awake, on each language change and whenever KeyString is set.
 */
using UnityEngine.UI;

// 按 key 显示本地化文字，切换语言（LocalizationManager.OnLocalize）时重新取
public class LocalizationText : Text
{
    [UnityEngine.SerializeField] private string m_Key = "";

    public string KeyString
    {
        get { return m_Key; }
        set
        {
            m_Key = value;
            Localize();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        LocalizationManager.OnLocalize += Localize;
        Localize();
    }

    protected override void OnDestroy()
    {
        LocalizationManager.OnLocalize -= Localize;
        base.OnDestroy();
    }

    private void Localize()
    {
        // An empty key leaves whatever text is already shown.
        if (!string.IsNullOrEmpty(m_Key))
        {
            text = Localization.Get(m_Key);
        }
    }
}
