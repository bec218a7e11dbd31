/*
 * Shows the result of a completed exchange: the item name from the row passed as parameter, and
 * the player's stored delivery details. Close and OK both play a sound and go back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeSucessPage : Page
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

    public override void OnNavigatedTo()
    {
        ExchangeItemsRow item = (ExchangeItemsRow)param;

        textName.text = item.name[Localization.mLanguageIndex];
        // The count is always shown as "x1", whatever the row's num holds.
        textNum.text = "x1";
        // When no address is stored, the five detail texts are left untouched, so they keep
        // whatever they showed before.
        if (StuffObject<GameInfo>.Stuff.roleData.address == null)
        {
            return; // 虚拟物品可能没有收货地址
        }
        textFirstName.text = StuffObject<GameInfo>.Stuff.roleData.address.firstName;
        textLastName.text = StuffObject<GameInfo>.Stuff.roleData.address.lastName;
        textPhoneNum.text = StuffObject<GameInfo>.Stuff.roleData.address.phone;
        textEmail.text = StuffObject<GameInfo>.Stuff.roleData.address.email;
        textPrimaryAddress.text = StuffObject<GameInfo>.Stuff.roleData.address.address;
    }

    public void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
