/*
 * Shows a confirmation for exchanging the item row passed as the navigation parameter, and sends
 * the exchange request when confirmed. OnNavigatedTo fills the view and stores the row, which
 * onOkClick later reads for the price check, the request and the follow-up page, so the page must
 * be navigated to before OK is used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExchangeConfirmPage : Page
{
    public Button btnClose;
    public Button btnCancel;
    public Button btnOk;
    public Image icon;
    public Text textName;
    public Text textNum;
    public Text textPrice;
    public Text textInfo;

    private ExchangeItemsRow item;

    private void Start()
    {
        btnClose.onClick.AddListener(onClloseClick);
        btnCancel.onClick.AddListener(onClloseClick);
        btnOk.onClick.AddListener(onOkClick);
    }

    public override void OnNavigatedTo()
    {
        // The parameter must be an ExchangeItemsRow; name and des are indexed by the language
        // index, and the price shown always comes from the first sub entry.
        item = (ExchangeItemsRow)param;

        Debug.Log(Localization.mLanguageIndex);
        textName.text = item.name[Localization.mLanguageIndex];
        textNum.text = item.num.ToString();
        textPrice.text = item.sub[0].num.ToString();
        textInfo.text = item.des[Localization.mLanguageIndex];

        // A local icon name wins; otherwise a task fetches the network icon and loadImgBk sets the
        // sprite when it completes.
        if (!string.IsNullOrEmpty(item.localIcon))
        {
            icon.sprite = Single<ResLoader>.Instance.loadSprite("", item.localIcon);
        }
        else
        {
            NetImgLoaderTask task = new NetImgLoaderTask(item.netIcon, loadImgBk);
            GameMain.Ins.RunTask(task);
        }
    }

    void loadImgBk(object obj)
    {
        Sprite sp = (Sprite)obj;
        icon.sprite = sp;
    }

    private async void onOkClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // The held count of item 11003 is compared with the first sub entry's amount before any
        // request, so a short balance only shows a dialog.
        if (StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11003) < item.sub[0].num)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NO_ENOUGH_COUPONS"));
            return;
        }
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["itemId"] = item.id.ToString();
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)ReqType.ExchangeItem, form);
        // This page is left before the next one opens; virtualGoods 0 opens ExchangeSucessPage,
        // any other value opens VirtualExchangeSucessPage, both with the same row.
        StuffObject<UIEngine>.Stuff.Back();
        if (item.virtualGoods == 0)
        {
            StuffObject<UIEngine>.Stuff.Forward("ExchangeSucessPage", item);
        }
        else
        {
            StuffObject<UIEngine>.Stuff.Forward("VirtualExchangeSucessPage", item);
        }
    }

    public void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
