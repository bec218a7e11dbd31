/*
 * Variant of the confirm dialog whose button listeners are registered once in Start, with no
 * relabeling or button swap. SetInfo sets the title, raw content, callback and layout. OK, Cancel
 * and the back action pop the page and pass "ok" or "cancel" to the callback. A banner ad can be
 * shown while it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;
using System;

public class DialogEx : Page {
    public LocalizationText textTitle;
    public Text textInfo;

    public Button btnCancel;
    public Text textCancel;
    public Text textOk;
    public Button btnOk;

    private StringCallBack mCallback;

    private DialogStyle style;

    // Use this for initialization
    void Start () {
        btnCancel.onClick.AddListener(OnCancelClick);
        btnOk.onClick.AddListener(OnConfirmClick);
    }


    /// <summary>
    /// No callback, so the buttons only close the dialog.
    /// </summary>
    public void SetInfo(DialogStyle style, string title, string content, string detail = "")
    {
        SetInfo(style, title, content, null, detail);
    }

    private async void ShowAdAsync()
    {
        // Active is checked again after loading so a late banner is not shown on a closed dialog.
        Result<Status2> result = await AudienceNetworkBannerService.LoadNewAdAsync(AdSize.BANNER_HEIGHT_50);
        if (Active && result.status == Status2.Success)
        {
            AudienceNetworkBannerService.Show(AdPosition.TOP);
        }
    }
    public override void OnNavigatedFrom()
    {
        AudienceNetworkBannerService.Dispose();
    }

    protected override void OnActive()
    {
        GetComponent<Animation>().Play();
    }

    public void SetInfo(DialogStyle style, string title, string content, StringCallBack callback, string detail = "", bool hasAd = false)
    {

        if (hasAd)
        {
            ShowAdAsync();
        }

        // An empty title falls back to PI_NOTICE; content is shown as given.
        if (!String.IsNullOrEmpty(title))
        {
            textTitle.KeyString = title;
            textTitle.text = Localization.Get(title);
        }
        else
        {
            textTitle.KeyString = "PI_NOTICE";
            textTitle.text = Localization.Get("PI_NOTICE");
        }

        textInfo.text = content;
        mCallback = callback;
        this.style = style;

        // OK alone is centered, or OK goes right and Cancel left; other styles leave the buttons
        // untouched.
        if (style == DialogStyle.DS_ConfirmOnly)
        {
            btnOk.gameObject.SetActive(true);
            btnCancel.gameObject.SetActive(false);
            btnOk.transform.localPosition = new Vector3(0, -58, 0);
        }
        else if(style == DialogStyle.DS_ConfirmCancel)
        {
            btnOk.gameObject.SetActive(true);
            btnCancel.gameObject.SetActive(true);
            btnOk.transform.localPosition = new Vector3(119, -58, 0);
            btnCancel.transform.localPosition = new Vector3(-124, -58, 0);
        }

    }

    void OnConfirmClick()
    {
        StuffObject<UIEngine>.Stuff.Back("");
        if (mCallback != null)
        {
            mCallback("ok");
        }
    }

    public void OnCancelClick()
    {
        StuffObject<UIEngine>.Stuff.Back("");
        if (mCallback != null)
        {
            mCallback("cancel");
        }
    }

    /// <summary>
    /// Back maps to Cancel with two buttons and to OK with one; true marks it handled.
    /// </summary>
    public override bool OnGlobleBack()
    {
        if (style == DialogStyle.DS_ConfirmCancel)
        {
            OnCancelClick();
        }
        else if (style == DialogStyle.DS_ConfirmOnly)
        {
            OnConfirmClick();
        }
        return true;
    }
}
