/*
 * Modal confirm dialog page. SetInfo fills the title, text, button layout and labels and stores a
 * callback. Either button, the global back action or OnButton("close") pops the page and reports
 * "ok" or "cancel" to that callback. An optional banner ad loads while it shows and is disposed on
 * navigating away.
 */
using System;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : Page
{
    public LocalizationText textTitle;
    public Text textInfo;

    public Button btnCancel;
    public LocalizationText textCancel;
    public Button btnOk;
    public LocalizationText textOk;

    private StringCallBack mCallback;

    private DialogStyle style;

    /// <summary>
    /// Passes no callback, so the buttons only close the dialog; listeners are then re-added in
    /// normal order.
    /// </summary>
    public void SetInfo(DialogStyle style, string title, string content, string detail = "")
    {
        SetInfo(style, title, content, null, detail);

        btnCancel.onClick.RemoveAllListeners();
        btnOk.onClick.RemoveAllListeners();

        btnCancel.onClick.AddListener(OnCancelClick);
        btnOk.onClick.AddListener(OnConfirmClick);
    }

    /// <summary>
    /// Checks Active after the await so a banner that loads after the dialog has closed is not
    /// shown.
    /// </summary>
    private async void ShowAdAsync()
    {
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

    public void SetInfo(DialogStyle style, string title, string content, StringCallBack callback, string detail = "", bool hasAd = false, string left = "", string right = "", bool reverse = false)
    {

        if (hasAd)
        {
            ShowAdAsync();
        }

        // An empty title falls back to the PI_NOTICE key, and KeyString is kept alongside the
        // text.
        if (!string.IsNullOrEmpty(title))
        {
            textTitle.KeyString = title;
            textTitle.text = Localization.Get(title);
        }
        else
        {
            textTitle.KeyString = "PI_NOTICE";
            textTitle.text = Localization.Get("PI_NOTICE");
        }

        // Content is shown as given, not looked up as a key.
        textInfo.text = content;
        mCallback = callback;
        this.style = style;

        // ConfirmOnly centers a lone OK; ConfirmCancel puts OK on the right and Cancel on the
        // left. Any other style leaves the buttons as they were.
        switch (style)
        {
            case DialogStyle.DS_ConfirmOnly:
                btnOk.gameObject.SetActive(true);
                btnCancel.gameObject.SetActive(false);
                btnOk.transform.localPosition = new Vector3(0, -58, 0);
                break;
            case DialogStyle.DS_ConfirmCancel:
                btnOk.gameObject.SetActive(true);
                btnCancel.gameObject.SetActive(true);
                btnOk.transform.localPosition = new Vector3(119, -58, 0);
                btnCancel.transform.localPosition = new Vector3(-124, -58, 0);
                break;
        }

        // Clearing first stops listeners piling up when the same dialog instance is reused.
        btnCancel.onClick.RemoveAllListeners();
        btnOk.onClick.RemoveAllListeners();

        //Add
        if (!reverse)
        {
            // With reverse set, the roles swap: the cancel-side button reports ok and the OK-side
            // button reports cancel, while each label stays on its own button.
            btnCancel.onClick.AddListener(OnCancelClick);
            btnOk.onClick.AddListener(OnConfirmClick);
        }
        else
        {
            btnCancel.onClick.AddListener(OnConfirmClick);
            btnOk.onClick.AddListener(OnCancelClick);
        }


        // An empty left or right uses the default cancel or confirm key.
        if (string.IsNullOrEmpty(left))
        {
            textCancel.text = Localization.Get("PI_COMMON_CANCEL_B");
            textCancel.KeyString = "PI_COMMON_CANCEL_B";
        }
        else
        {
            textCancel.text = Localization.Get(left);
            textCancel.KeyString = left;
        }
        if (string.IsNullOrEmpty(right))
        {
            textOk.text = Localization.Get("PI_COMMON_CONFIRM_B");
            textOk.KeyString = "PI_COMMON_CONFIRM_B";
        }
        else
        {
            textOk.text = Localization.Get(right);
            textOk.KeyString = right;
        }
    }

    void OnConfirmClick()
    {
        // The page is popped through Back before the callback runs.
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
    /// Back acts as Cancel for two-button dialogs and as OK for one-button dialogs, and always
    /// reports the event as handled.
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
    /// <summary>
    /// Only "close" is acted on; ConfirmOnly confirms and every other style cancels.
    /// </summary>
    public void OnButton(string msg)
    {
        if (msg == "close")
        {//Close all dialog box
            if (style == DialogStyle.DS_ConfirmOnly)
            {
                OnConfirmClick();
            }
            else
            {
                OnCancelClick();
            }
        }
    }
}
