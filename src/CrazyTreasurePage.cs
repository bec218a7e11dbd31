/*
 * Drives the treasure-draw page. On each navigation it loads the current round, the player's first
 * 20 entry records and a winners list requested with size 10 from the server. It then fills the
 * current-round panel and the last-winner panel. The last-winner panel steps through ctWinningsLst
 * using winningsShowIndex, which refreshlastCTAnim advances each time the companion component
 * calls it. A per-second refreshDate coroutine counts down to the round's end and reloads
 * everything once that passes. Betting checks address, coupons, an existing entry and capacity,
 * confirms through a dialog, submits, and then reloads the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region Json
/// <summary>
/// Current round state from the CTData request. sign holds the start date as a year-month-day
/// integer and also keys TreasureTable. key joins sign in the shown number and is compared against
/// the row's max. num is progress against the row's musr.
/// </summary>
public class CrazyTreasureData
{
    public int key;
    public int num;
    public int sign;
}

#endregion

public class CrazyTreasurePage : Page
{
    public TopBarUnitl topUntil;

    public Button btnRule;

    //Last
    public Text textLastItemName;
    public Image imgLastItemIcon;
    public Text textLastCTNum;
    public Text textLastWinner;
    public Text textLastWinnerID;

    //Cur
    public Text textCurRemainTime;
    public Text textCurDeadLine;
    public Text textCurCTNum;
    public Text textCurItemName;
    public Text textCurItemDesc;
    public Image imgCurItemIcon;
    public Text textCurProc;
    public Slider sliderProc;
    public Text textCurPrice;
    public Button btnCurItemDetail;
    public Button btnBet;
    public Image btnBetBk;
    public Text btnBetText;

    public Button btnBack;
    public Button btnRecords;
    public Button btnPersonInfo;

    /// <summary>
    /// Filled by reqCTInfo; refreshCurCT, hasBet and onBetClick read it without null checks, so
    /// they rely on a finished request.
    /// </summary>
    CrazyTreasureData curCTData = null;
    /// <summary>
    /// Holds only the first page of 20 records, so hasBet sees only those.
    /// </summary>
    List<CTRecordSubData> records = null;

    /// <summary>
    /// TreasureTable rows for the winner being shown and for the running round.
    /// </summary>
    TreasureRow lastCT;
    TreasureRow curCT;

    // Use this for initialization
    void Start()
    {
        // Start runs once per component, so each button gets one listener for the page's lifetime.
        btnBack.onClick.AddListener(onBackClick);
        btnBet.onClick.AddListener(onBetClick);
        btnCurItemDetail.onClick.AddListener(onCurItemDetailClick);
        btnRule.onClick.AddListener(onRuleClick);
        btnRecords.onClick.AddListener(onRecordClick);
        btnPersonInfo.onClick.AddListener(onPersonalInfoClick);
    }

    public override void OnNavigatedTo()
    {
        topUntil.refresh();
        reqCTInfo();
    }




    /// <summary>
    /// When true, reqCTInfo fetches from the server; otherwise it reuses the loaded curCTData,
    /// records and ctWinningsLst.
    /// </summary>
    bool needReq = true;
    List<CTWinningData> ctWinningsLst = new List<CTWinningData>();

    /// <summary>
    /// Awaits the three requests one after another, then resets the winner cursor and redraws both
    /// panels.
    /// </summary>
    async void reqCTInfo()
    {

        if (needReq)
        {
            //当前夺宝信息
            var sendData = new Dictionary<string, string>();
            curCTData = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<CrazyTreasureData>((int)GameHttp.CTData, sendData);

            //夺宝记录
            records = new List<CTRecordSubData>();
            var sendData2 = new Dictionary<string, string>();
            sendData2["page"] = "1";
            sendData2["size"] = "20";
            var records2 = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<CrazyTreasureRecordData>((int)GameHttp.CTRecord, sendData2);
            for (int i = 0; i < records2.rows.Count; i++)
            {
                records.Add(records2.rows[i]);
            }
            //中奖信息
            var sendData3 = new Dictionary<string, string>();
            sendData3["size"] = "10";
            ctWinningsLst = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<List<CTWinningData>>((int)GameHttp.CTWinnings, sendData3);
        }

        winningsShowIndex = -1;
        // With no winners returned, five placeholder entries are added so the panel still has
        // something to cycle. Each uses the id of the first TreasureTable row as its time, so the
        // lookup in refreshlastCTAnim finds a row, and keys 1 to 5 give numbers of that id times
        // 100 plus 1 to 5.
        if (ctWinningsLst.Count <= 0)
        {
            for (int i = 0; i < 5; i++)
            {
                CTWinningData data = new CTWinningData();
                data.key = 1 + i;
                data.time = StuffObject<StaticData>.Stuff.TreasureTable.RowList[0].id;
                data.name = "crazyPitter" + i;
                data.uid = "1x**65";
                ctWinningsLst.Add(data);
            }
        }

        // Starting at 0 shows the first winner at once; refreshlastCTAnim then moves the cursor to
        // 1.
        winningsShowIndex = 0;
        refreshlastCTAnim();
        refreshCurCT();
        needReq = true;
    }

    /// <summary>
    /// A record counts as an entry in this round when its time equals the round's sign and its key
    /// equals the round's key.
    /// </summary>
    private bool hasBet()
    {
        for (int i = 0; i < records.Count; i++)
        {
            if (records[i].time == curCTData.sign && records[i].key == curCTData.key)
            {
                return true;
            }
        }
        return false;
    }

    //last动画
    IEnumerator refreshlastCT()
    {
        // Coroutine form of refreshlastCTAnim: each pass shows one winner, advances the cursor and
        // waits five seconds, wrapping to 0 past the end; its UID text is wrapped in brackets.
        while (true)
        {
            if (winningsShowIndex >= ctWinningsLst.Count)
            {
                winningsShowIndex = 0;
            }

            lastCT = StuffObject<StaticData>.Stuff.TreasureTable[ctWinningsLst[winningsShowIndex].time.ToString()];
            textLastItemName.text = lastCT.name[Localization.mLanguageIndex];

            if (!String.IsNullOrEmpty(lastCT.localIcon))
            {
                imgLastItemIcon.gameObject.SetActive(true);
                imgLastItemIcon.sprite = Single<ResLoader>.Instance.loadSprite("", lastCT.localIcon);
            }
            else if (!String.IsNullOrEmpty(lastCT.netIcon))
            {
                imgLastItemIcon.gameObject.SetActive(true);
                NetImgLoaderTask task = new NetImgLoaderTask(lastCT.netIcon, loadImgLast);
                GameMain.Ins.RunTask(task);
            }

            textLastCTNum.text = "NO." + (ctWinningsLst[winningsShowIndex].time * 100 + ctWinningsLst[winningsShowIndex].key).ToString();
            textLastWinner.text = ctWinningsLst[winningsShowIndex].name;
            textLastWinnerID.text = "[UID: " + ctWinningsLst[winningsShowIndex].uid.Substring(0, 2) + "**" + ctWinningsLst[winningsShowIndex].uid.Substring(4) + "]";

            winningsShowIndex++;
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Shows the winner at winningsShowIndex and moves the cursor on by one. A cursor of -1 means
    /// it does nothing. Wrapping happens before the read, so after the last entry the next call
    /// shows entry 0.
    /// </summary>
    public void refreshlastCTAnim()
    {
        if (winningsShowIndex == -1)
        {
            return;
        }
        if (winningsShowIndex >= ctWinningsLst.Count)
        {
            winningsShowIndex = 0;
        }

        // The winner's time value, as a string, is the TreasureTable key for the prize row.
        lastCT = StuffObject<StaticData>.Stuff.TreasureTable[ctWinningsLst[winningsShowIndex].time.ToString()];
        textLastItemName.text = lastCT.name[Localization.mLanguageIndex];

        // A local icon takes precedence over a net icon; with neither, the image keeps whatever
        // sprite and visibility it already had.
        if (!String.IsNullOrEmpty(lastCT.localIcon))
        {
            imgLastItemIcon.gameObject.SetActive(true);
            imgLastItemIcon.sprite = Single<ResLoader>.Instance.loadSprite("", lastCT.localIcon);
        }
        else if (!String.IsNullOrEmpty(lastCT.netIcon))
        {
            imgLastItemIcon.gameObject.SetActive(true);
            // The net sprite arrives later through loadImgLast.
            NetImgLoaderTask task = new NetImgLoaderTask(lastCT.netIcon, loadImgLast);
            GameMain.Ins.RunTask(task);
        }

        // The number is time*100+key; for example, time 12 and key 3 give NO.1203.
        textLastCTNum.text = "NO." + (ctWinningsLst[winningsShowIndex].time * 100 + ctWinningsLst[winningsShowIndex].key).ToString();
        textLastWinner.text = ctWinningsLst[winningsShowIndex].name;
        // Masks the UID by keeping characters 0 and 1, inserting ** and keeping everything from
        // index 4, so ab12cd becomes ab**cd. A uid shorter than four characters makes Substring
        // throw.
        textLastWinnerID.text = "UID: " + ctWinningsLst[winningsShowIndex].uid.Substring(0, 2) + "**" + ctWinningsLst[winningsShowIndex].uid.Substring(4);

        winningsShowIndex++;
    }

    /// <summary>
    /// NetImgLoaderTask callback; the object is cast directly to Sprite.
    /// </summary>
    void loadImgLast(System.Object obj)
    {
        Sprite sp = (Sprite)obj;
        imgLastItemIcon.sprite = sp;
    }
    /// <summary>
    /// Cursor into ctWinningsLst; -1 blocks refreshlastCTAnim. reqCTInfo and onBackClick set it to
    /// -1.
    /// </summary>
    int winningsShowIndex = -1;
    //cur

    void refreshCurCT()
    {
        // Redraws the running round from curCTData and its TreasureTable row, keyed by sign, then
        // restarts the countdown and sets the bet button's look.
        curCT = StuffObject<StaticData>.Stuff.TreasureTable[curCTData.sign.ToString()];
        textCurItemName.text = curCT.name[Localization.mLanguageIndex];
        textCurItemDesc.text = curCT.des[Localization.mLanguageIndex];
        if (!String.IsNullOrEmpty(curCT.localIcon))
        {
            imgCurItemIcon.gameObject.SetActive(true);
            imgCurItemIcon.sprite = Single<ResLoader>.Instance.loadSprite("", curCT.localIcon);
        }
        else if (!String.IsNullOrEmpty(curCT.netIcon))
        {
            imgCurItemIcon.gameObject.SetActive(true);
            NetImgLoaderTask task = new NetImgLoaderTask(curCT.netIcon, loadImgCur);
            GameMain.Ins.RunTask(task);
        }

        textCurCTNum.text = "No." + (curCTData.sign * 100 + curCTData.key).ToString();
        // Colors the joined count. For example, num 30 and musr 120 show 30/120 and the slider
        // gets 30*1.0f/120 = 0.25; the float multiply avoids integer division.
        textCurProc.text = "<color=#6b79e0>" + curCTData.num + "</color>/" + curCT.musr;
        sliderProc.value = curCTData.num * 1.0f / curCT.musr;
        textCurPrice.text = curCT.item.num.ToString();
        // sign decodes as year = sign/10000, month = (sign%10000)/100, day = sign%100; the
        // deadline is midnight of that day plus seven days.
        DateTime dt = new DateTime(curCTData.sign / 10000, (curCTData.sign % 10000) / 100, (curCTData.sign % 100), 0, 0, 0);
        dt = dt.AddDays(7);
        textCurDeadLine.text = Localization.Get("PI_TREASURE_main_4") + dt.ToString();
        // Stopping by name first keeps a single countdown running. Unity's string StopCoroutine
        // only stops coroutines started by string, so StartCoroutine uses the name too.
        StopCoroutine("refreshDate");
        StartCoroutine("refreshDate");
        // Greyed to half brightness once the player has an entry in this round, and white
        // otherwise; the button stays clickable and onBetClick checks again.
        if (hasBet())
        {
            btnBetBk.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            btnBetText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            btnBetText.text = Localization.Get("PI_TREASURE_main_11");
        }
        else
        {
            btnBetBk.color = new Color(1f, 1f, 1f, 1f);
            btnBetText.color = new Color(1f, 1f, 1f, 1f);
            btnBetText.text = Localization.Get("PI_TREASURE_main_7");
        }
    }

    /// <summary>
    /// Updates the remaining-time label once per second until ServerTime reaches midnight seven
    /// days after the start. It then forces a fresh reqCTInfo so the next round loads.
    /// </summary>
    IEnumerator refreshDate()
    {
        DateTime starttime = new DateTime(curCTData.sign / 10000, (curCTData.sign % 10000) / 100, (curCTData.sign % 100), 0, 0, 0);
        DateTime dt = starttime.AddDays(7);
        DateTime nextdate = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        textCurRemainTime.text = TimeExtension.ToStringDay(nextdate - ServerTime.Now, TimeFormatType.Digital);
        while (ServerTime.Now < nextdate)
        {
            yield return new WaitForSeconds(1);
            textCurRemainTime.text = TimeExtension.ToStringDay(nextdate - ServerTime.Now, TimeFormatType.Digital);
        }
        needReq = true;
        reqCTInfo();
    }

    void loadImgCur(System.Object obj)
    {
        Sprite sp = (Sprite)obj;
        imgCurItemIcon.sprite = sp;
    }

    void onRuleClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Opens RuleInfoPage with PI_TREASURE_main_14 as its argument.
        var page = StuffObject<UIEngine>.Stuff.Forward<RuleInfoPage>("PI_TREASURE_main_14");
    }

    void onCurItemDetailClick()
    {

    }

    /// <summary>
    /// Runs the checks in order and stops at the first failure. Outside the editor, a missing
    /// address opens PreExchangeInfoPage. Too few of item 11003 for the price, an existing entry,
    /// or key at or above the row's max each show a confirm-only dialog. Passing all of them opens
    /// a confirm/cancel dialog, and only an ok result calls toBet.
    /// </summary>
    async void onBetClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");

        if (!Application.isEditor)
        {
            if (StuffObject<GameInfo>.Stuff.roleData.address == null)
            {
                //提示信息
                StuffObject<UIEngine>.Stuff.Forward("PreExchangeInfoPage");
                return;
            }
        }

        //检查兑换券是否足够
        if (StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11003) < curCT.item.num)
        {
            //兑换券不足无法下注
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NO_ENOUGH_COUPONS"));
            return;
        }

        if (hasBet())
        {
            //已经下注无法重复下注
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_TREASURE_main_12"));
            return;
        }

        if (curCTData.key >= curCT.max)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_TREASURE_main_15"));
            return;
        }

        Util.Dialog(DialogStyle.DS_ConfirmCancel, "", Localization.Format("PI_TREASURE_record_8", curCT.item.num), (string result) =>
        {
            if (result == "ok")
            {
                toBet();
            }
        });
    }

    /// <summary>
    /// Submits with an empty body, then reloads so the new entry appears in records and the button
    /// greys out.
    /// </summary>
    async void toBet()
    {
        var sendData = new Dictionary<string, string>();
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<System.Object>((int)GameHttp.CTSubmit, sendData);
        needReq = true;
        reqCTInfo();
    }

    void onRecordClick()//Record
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Marks a reload for the next time the page is navigated to.
        needReq = true;
        //记录界面
        StuffObject<UIEngine>.Stuff.Forward<CrazyTreasureRecordPage>();
    }

    void onPersonalInfoClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        needReq = true;
        // Every branch opens PreExchangeInfoPage.
        if (!Application.isEditor)
        {
            if (StuffObject<GameInfo>.Stuff.roleData.address == null)
            {
                StuffObject<UIEngine>.Stuff.Forward("PreExchangeInfoPage");
                return;
            }
            else
            {
                StuffObject<UIEngine>.Stuff.Forward("PreExchangeInfoPage");
            }
        }
        else
        {
            StuffObject<UIEngine>.Stuff.Forward("PreExchangeInfoPage");
        }
    }

    void onBackClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back("");
        // Parks the cursor so later calls to refreshlastCTAnim do nothing while the page is away.
        winningsShowIndex = -1;

        needReq = true;
    }
}
