/*
 * Shows localized text whose key comes from the navigation parameter, with PI_RULE_INFO as the
 * fallback, and resizes the text and its parent to fit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RuleInfoPage : Page
{
    public Button btnClose;
    public LocalizationText texRuleInfo;
    public RectTransform parentTrans;

    void Start()
    {
        btnClose.onClick.AddListener(onClloseClick);
        
    }

    public override void OnNavigatedTo()
    {
        texRuleInfo.text = "";
        if (param != null)
        {
            string keyString = param.ToString();
            texRuleInfo.text = Localization.Get(keyString);
        }
        // This also catches a key that resolves to an empty string.
        if (String.IsNullOrEmpty(texRuleInfo.text))
        {
            texRuleInfo.text = Localization.Get("PI_RULE_INFO");
        }
        // Width is fixed at 500 and height is preferredHeight plus 10. The parent gets a zero
        // width delta, so it keeps its anchored width.
        texRuleInfo.rectTransform.sizeDelta = new Vector2(500, texRuleInfo.preferredHeight + 10);
        parentTrans.sizeDelta = new Vector2(0, texRuleInfo.preferredHeight + 10);
    }

    public void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
