/*
 * Shows a static rules panel whose only behaviour is a close button that plays a sound and
 * navigates back.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class RuleInfoNewPage : Page
{
    public Button btnClose;

    void Start()
    {
        btnClose.onClick.AddListener(onClloseClick);

    }

    public override void OnNavigatedTo()
    {

    }

    public void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
