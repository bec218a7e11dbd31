/*
 * Lets the player pick how many of item 11002 to exchange, previews the amount received as that
 * count times the "exchangeRupee" rate from BaseTable, and sends the exchange to the server.
 * OnNavigatedTo resets the picked count to zero and reads the held count, the rate and the
 * required days. onAddClick and onLessClick keep the picked count between zero and the held count,
 * showing the goDisAdd and goDisLess overlays at the limits. The exchange is locked while
 * roleData.ExDays is below "exchangeDays", and onExchangeClick checks that rule again before
 * calling GameHttp.Chip2Ticket.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChipToTicketPage : Page
{
    public Button btnClose;
    public Text textChipNum;
    public Text textTicketNum;
    public Text textExchangeNum;
    public Button btnExchange;
    public GameObject goDisExchange;
    public Button btnChipInfo;
    public Button btnLess;
    public Button btnAdd;
    public GameObject goDisLess;
    public GameObject goDisAdd;
    public GameObject goUnlock;
    public Text textCurProc;
    public Slider sliderProc;

    /// <summary>
    /// Picked amount, kept within 0..chipNum by the add and less handlers.
    /// </summary>
    private int exchangeNum;
    private int exchangeRate;
    /// <summary>
    /// Held count read in OnNavigatedTo; both the add limit and the "n / total" label use this
    /// value.
    /// </summary>
    private int chipNum;

    void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
        btnExchange.onClick.AddListener(onExchangeClick);
        btnChipInfo.onClick.AddListener(onChipInfoClick);
        btnAdd.onClick.AddListener(onAddClick);
        btnLess.onClick.AddListener(onLessClick);
    }

    public override void OnNavigatedTo()
    {
        exchangeNum = 0;
        chipNum = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount (11002);
        textChipNum.text = "x " + chipNum.ToString();
        textTicketNum.text = "x 0";
        exchangeRate = (int)StuffObject<StaticData>.Stuff.BaseTable["exchangeRupee"];
        textExchangeNum.text = "0 / " + chipNum;
        // The picked count starts at zero, so decreasing is disabled from the start.
        goDisLess.SetActive(true);
        // Nothing held means exchangeNum can never rise above chipNum, so adding is disabled too.
        if (chipNum <= 0)
        {
            goDisAdd.SetActive(true);
        }
        else
        {
            goDisAdd.SetActive(false);
        }

        int needDays = (int)StuffObject<StaticData>.Stuff.BaseTable["exchangeDays"];
        // While locked, goUnlock shows the day progress and goDisExchange covers the exchange
        // button.
        if (needDays > StuffObject<GameInfo>.Stuff.roleData.ExDays)
        {
            goUnlock.SetActive(true);

            goDisExchange.SetActive(true);
        }
        else
        {
            goUnlock.SetActive(false);

            goDisExchange.SetActive(false);
        }
        // Multiplying by 1.0f forces float division, e.g. ExDays 3 and needDays 7 gives about 0.43
        // rather than 0.
        sliderProc.value = StuffObject<GameInfo>.Stuff.roleData.ExDays * 1.0f/ needDays;
        textCurProc.text = Localization.Format("PI_EXCHANGE_12", StuffObject<GameInfo>.Stuff.roleData.ExDays, needDays);
    }
    /// <summary>
    /// Below the early return, exchangeNum is always less than chipNum, so the add overlay is
    /// hidden whenever anything is held.
    /// </summary>
    private void onLessClick()
    {
        if(exchangeNum <= 0)
        {
            return;
        }
        exchangeNum--;
        if(exchangeNum == 0)
        {
            goDisLess.SetActive(true);
        }
        if (chipNum<= 0)
        {
            goDisAdd.SetActive(true);
        }
        else
        {
            goDisAdd.SetActive(false);
        }
        textExchangeNum.text = exchangeNum + " / " + chipNum;
        // Preview is the count times the rate, e.g. 3 picked at rate 10 shows 30.
        textTicketNum.text = (exchangeNum * exchangeRate).ToString();
    }

    private void onAddClick()
    {
        // With chipNum 0 this returns at once, so the count cannot leave zero.
        if (exchangeNum >= chipNum)
        {
            return;
        }
        exchangeNum++;
        if (exchangeNum == chipNum)
        {
            goDisAdd.SetActive(true);
        }
        goDisLess.SetActive(false);
        textExchangeNum.text = exchangeNum + " / " + chipNum;
        textTicketNum.text = (exchangeNum * exchangeRate).ToString();
    }
    /// <summary>
    /// Plays the click sound, then shows a dialog and stops if the day requirement is unmet or
    /// nothing is picked. Otherwise it sends the count as "num". The success prompt shows item
    /// 11003 with the amount computed here.
    /// </summary>
    private async void onExchangeClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        if ((int)StuffObject<StaticData>.Stuff.BaseTable["exchangeDays"] > StuffObject<GameInfo>.Stuff.roleData.ExDays)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_EXCHANGE_14"));
            return;
        }
        if(exchangeNum <= 0)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_EXCHANGE_16"));
            return;
        }

        var paras = new System.Collections.Generic.Dictionary<string, string>();
        paras["num"] = exchangeNum.ToString();
        int newTicket = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.Chip2Ticket, paras);

        Util.SinglePromptItem(Localization.Get("PI_EXCHANGE_SUCESS"), 11003, exchangeNum * exchangeRate);
    }

    private void onChipInfoClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // RuleInfoPage resolves this parameter with Localization.Get.
        StuffObject<UIEngine>.Stuff.Forward<RuleInfoPage>("PI_GL_INFO");
    }

    public void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
