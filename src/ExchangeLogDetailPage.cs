/*
 * Detail view for one exchange record; its close and OK buttons both just go back, and nothing
 * here fills its texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeLogDetailPage : Page
{
    public Button btnClose;

    public Text textName;
    public Text textNum;
    public Text textFirstName;
    public Text textLastName;
    public Text textPhoneNum;
    public Text textEmail;
    public Text textPrimaryAddress;

    public Button btnOk;

    private void Start()
    {
        btnClose.onClick.AddListener(onClloseClick);
        btnOk.onClick.AddListener(onClloseClick);
    }

    public void onClloseClick()
    {
        StuffObject<UIEngine>.Stuff.Back();
    }
}
