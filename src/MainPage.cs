/*
 * Runs the game's main menu page: Start wires each button to a handler that plays a click sound
 * and then opens another page, shows a dialog, opens a URL or logs a statistic. The labels are
 * filled from the shared GameInfo and StaticData objects by refreshViewContetn. That refresh runs
 * when the page is navigated to and again on every GameInfo dataUpdated event while the page is
 * active. After updating the labels, refreshViewContetn shows at most one pop-up per call,
 * checking in order for an active guide, invite gifts, a Facebook bind reward and the daily
 * announcement. OnNavigatedTo also reopens an interrupted battle saved in PlayerPrefs, and the ad
 * button goes through the static PlayAdAsync load-then-show sequence.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using TurnLottery;
using UnityEngine;
using UnityEngine.UI;

public class MainPage : Page
{
    public Image headIcon;
    public Text  texPlayerName;
    public Image unionIcon;
    public Text  unionName;
    public Text  textGoldNum;
    public Text  textTicketNum;
    public Text  textChipNum;
    public Text  texAdTimes;
    public Image imgAdTimes;
    public Text  texAdGold;

    public Button btnHead;
    public Button btnNoAd;
    public Button btnSetting;
    public Button btnPlayOffLine;
    public Button btnPlayOnLine;

    public Button btnStore;
    public Button btnDianZan;
    public Button btnFBLink;
    public Button btnShare;
    public Button btnInvite;

    public Button btnRank;
    public Button btnPlayAd;
    public Button btnDice;
    public Button btnZP;
    public Button btnCT;
    public Button btnQuit;
    public AFPBannerView afpBanner;

    public GameObject goDiceTimes;
    public Text       textDiceTims;

    public GameObject turnLotteryTimes;
    public Text       textTLTims;

    public Button btnTicketInfo;

    public ExchangeTipsMgr etmgr;


    // Start is called before the first frame update
    void Start()
    {
        // Listeners are added once per component lifetime; only btnStore's handler is reset later,
        // in OnInactive.
        btnHead.onClick.AddListener(onHeadClick);
        btnNoAd.onClick.AddListener(onNoAdClick);
        btnSetting.onClick.AddListener(onSettingClick);
        btnPlayOffLine.onClick.AddListener(onPlyOffLindeClick);
        btnPlayOnLine.onClick.AddListener(onPlayOnLIneClick);

        btnStore.onClick.AddListener(onStoreClick);
        btnDianZan.onClick.AddListener(onDianZan);
        btnFBLink.onClick.AddListener(onFBLinkClick);
        btnShare.onClick.AddListener(onShareClick);
        btnInvite.onClick.AddListener(onInviteClick);
        btnRank.onClick.AddListener(onRankClick);
        btnPlayAd.onClick.AddListener(onPlayADClick);

        btnQuit.onClick.AddListener(onQuitClick);
        btnDice.onClick.AddListener(onDiceClick);
        btnZP.onClick.AddListener(onZPClick);
        btnCT.onClick.AddListener(onCTClick);
        btnTicketInfo.onClick.AddListener(onTicketInfoClick);
    }

    /// <summary>
    /// Static, so it outlives page instances: the announcement opens at most once per app run, on
    /// top of the once-per-calendar-day PlayerPrefs check in toShowAnnounce.
    /// </summary>
    private static bool hasShowAnnounce = false;

    protected override void OnActive()
    {
        // Paired with the removal in OnInactive; without it, an inactive page would keep
        // refreshing its labels and handlers would stack up on each reactivation.
        StuffObject<GameInfo>.Stuff.dataUpdated += OnGameInfoUpdated;
    }

    protected override void OnInactive()
    {
        StuffObject<GameInfo>.Stuff.dataUpdated -= OnGameInfoUpdated;
        // Clearing and re-adding leaves btnStore with exactly one listener, onStoreClick, whatever
        // else was attached while the page was active.
        btnStore.onClick.RemoveAllListeners();
        btnStore.onClick.AddListener(onStoreClick);
    }


    private void OnGameInfoUpdated()
    {
        refreshViewContetn();
    }

    public override void OnNavigatedTo()
    {
        StuffObject<AutoLoginManager>.Stuff.Work = true;

        refreshViewContetn();

        StuffObject<VideoMgr>.Stuff.PlayMusic("mainBGM", true);

        // Saved battle state is keyed per role id; a reconnect is offered only when the stored
        // battle URL is a non-empty string.
        string battleUrlKey = StuffObject<GameInfo>.Stuff.roleData._id + "_BattleURL";
        if (PlayerPrefs.HasKey(battleUrlKey) && !string.IsNullOrEmpty(PlayerPrefs.GetString(battleUrlKey)))
        {
            // GetInt returns 0 for a missing key, so a saved battle with no IsRoom entry takes
            // this branch. The parameter is "isRoom&color&model", e.g. "0&1&2"; the room branch
            // replaces the model with the stored friend room string.
            if (PlayerPrefs.GetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_IsRoom") == 0)
            {
                string param = PlayerPrefs.GetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_IsRoom") + "&"
                               + PlayerPrefs.GetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleColor") + "&"
                               + PlayerPrefs.GetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleModel");
                StuffObject<UIEngine>.Stuff.Forward<BattleReconnectPage>(param);
            }
            else
            {
                string param = PlayerPrefs.GetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_IsRoom") + "&"
                               + PlayerPrefs.GetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleColor") + "&"
                               + PlayerPrefs.GetString(StuffObject<GameInfo>.Stuff.roleData._id + "_FriendRoom");
                StuffObject<UIEngine>.Stuff.Forward<BattleReconnectPage>(param);
            }
        }
        // Runs whether or not a reconnect page was just forwarded to.
        GameMain.Ins.CheckFriendRoom();
    }

    /// <summary>
    /// Debug helper not wired to any button; parses the two-element JSON array into an int[] and
    /// logs the array, its length and both elements.
    /// </summary>
    public void TestJson()
    {
        string json = "[1,2]";
        CustomLitJson.JsonData jsonData  = CustomLitJson.JsonMapper.Instance.ToObject(json);
        int[] values  = JsonUtil.JsonDataToObject(typeof(int[]), jsonData) as int[];
        Debug.Log(values);
        Debug.Log(values.Length);
        Debug.Log(values[0]);
        Debug.Log(values[1]);
    }

    /// <summary>
    /// Requests banner data and passes it to afpBanner once the await completes; not called from
    /// within this class.
    /// </summary>
    public async void TestAd()
    {
        APFData data = await AFPBanerService.RequestData();

        afpBanner.Set(data);
    }

    /// <summary>
    /// Ad preloading starts each time the page is pushed, before the player taps the ad button.
    /// </summary>
    public override void OnPush()
    {
        LoadAdAsync();
    }

    /// <summary>
    /// Contains no await, so the three calls are started one after another and the method returns
    /// without waiting for any load to finish.
    /// </summary>
    public async void LoadAdAsync()
    {
        VideoAdService.LoadNewAdAsync();

        BannerAdService.Preload();

        InterAdSerevice.Preload();
    }

    /// <summary>
    /// Debug helper: loads a 50-pixel-high Audience Network banner, then shows it at the top of the
    /// screen.
    /// </summary>
    private async void TestAdAsync()
    {
        Debug.Log("TestAdAsync");
        await AudienceNetworkBannerService.LoadNewAdAsync(AudienceNetwork.AdSize.BANNER_HEIGHT_50);
        AudienceNetworkBannerService.Show(AudienceNetwork.AdPosition.TOP);
    }

    /// <summary>
    /// Labels are set synchronously before the first await; only the pop-up chain after the guide
    /// check runs asynchronously.
    /// </summary>
    private async void refreshViewContetn()
    {
        // The result decides later whether an active guide blocks all the other pop-ups in this
        // refresh.
        bool isNewHelpTask = etmgr.refresh();
        texPlayerName.text = StuffObject<GameInfo>.Stuff.roleData.name;
        refreshAD();


        refreshDice();
        RefreshTurnLottery();

        // Item ids map to labels here: 11002 is shown as chips, 11001 as gold, 11003 as tickets.
        textChipNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11002).ToString();
        textGoldNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11001).ToString();
        textTicketNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11003).ToString();


        Util.setHeadIcon(headIcon, StuffObject<GameInfo>.Stuff.roleData.Icon);

        // The role's union number is turned into a string because AllianceTable is looked up by
        // string key.
        AllianceRow unionData = StuffObject<StaticData>.Stuff.AllianceTable[StuffObject<GameInfo>.Stuff.roleData.union.ToString()];

        unionIcon.sprite = Single<ResLoader>.Instance.loadSprite("UnionIconAtlase", unionData.logo);

        // An index of -1 cannot be used on unionData.name, so a Localization.Get call is made
        // first whenever the index is still -1.
        if (Localization.mLanguageIndex == -1) Localization.Get("PI_OK");
        unionName.text = unionData.name[Localization.mLanguageIndex];

        // Step < Count + 1 means step <= Count. With 10 guide rows, step 10 still stops here,
        // while checkBindReward and toShowAnnounce already treat step 10 as finished.
        if (isNewHelpTask && StuffObject<GameInfo>.Stuff.roleData.step < StuffObject<StaticData>.Stuff.GuideStepTable.Count + 1) {
            return;
        }

        // Each check returns true only when it showed a dialog, and that ends the chain, so a
        // single refresh never stacks two pop-ups.
        if (await checkInviteFried()) {
            return;
        }

        if(await checkBindReward()){
            return;
        }

        toShowAnnounce();
    }
    
    /*邀请好友*/
    private async Task<bool> checkInviteFried(){
        // Returns true only after claiming unclaimed invite gifts and showing a summary. Returns
        // false when there is no invite data or nothing is left to claim.
        if(StuffObject<GameInfo>.Stuff.roleData.inviteFriend == null){
            return false;
        }

        int inviteFriendTips = StuffObject<GameInfo>.Stuff.roleData.inviteFriend.inviteNum;
        
        // Clamping keeps the loop below from asking for a gift row beyond the table.
        if(inviteFriendTips > StuffObject<StaticData>.Stuff.InviteGiftTable.Count){
            inviteFriendTips = StuffObject<StaticData>.Stuff.InviteGiftTable.Count;
        }

        // Example: inviteNum 5, table of 3 rows, getGiftNum 1 gives a clamp to 3 and inviteCount
        // 2, and rows "2" and "3" are summed.
        if (inviteFriendTips > StuffObject<GameInfo>.Stuff.roleData.inviteFriend.getGiftNum) {
            int inviteCount = inviteFriendTips - StuffObject<GameInfo>.Stuff.roleData.inviteFriend.getGiftNum;
            int jeton = 0;
            int exject = 0;
            for (int i = StuffObject<GameInfo>.Stuff.roleData.inviteFriend.getGiftNum + 1; i <= inviteFriendTips; i++) {
                InviteGiftRow row = StuffObject<StaticData>.Stuff.InviteGiftTable[ i.ToString() ];
                jeton += row.item[ 0 ].num;
                // item[0] is read unchecked; the second reward is optional and only counted when
                // present.
                if (row.item[ 1 ] != null) exject += row.item[ 1 ].num;
            }
            Dictionary<string, string> request = new Dictionary<string, string>();

            // The request carries no parameters, and the totals in the dialog come from the local
            // table sums, not from the response.
            await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<string>((int)GameHttp.InviteGetGift, request);

            if (exject > 0) {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Format("PI_INVITE_10", inviteCount, jeton, exject));
            } else {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Format("PI_INVITE_9", inviteCount, jeton));
            }
            return true;
        } else {
            return false;
        }
    }

    private async Task<bool> checkBindReward(){
        // Claims the bind reward only when Facebook is bound, bindAward is still below 1 and the
        // guide step has reached GuideStepTable.Count.
        if (!BindService.IsAlreadyBindFB) {
            return false;
        }

        if(StuffObject<GameInfo>.Stuff.roleData.bindAward >= 1){
            return false;
        }

        if(StuffObject<GameInfo>.Stuff.roleData.step < StuffObject<StaticData>.Stuff.GuideStepTable.Count){
            return false;
        }

        Dictionary<string, string> request = new Dictionary<string, string>();
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<string>((int)GameHttp.BindReward, request);
        Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_BIND_FB_REWARD"));

        return true;
    }

    private bool toShowAnnounce(){
        // Apart from the session flag, each check returns false without touching PlayerPrefs, so a
        // skipped refresh does not use up today's announcement.
        if (hasShowAnnounce) {
            return false;
        }
        if (StuffObject<StaticData>.Stuff.GuideStepTable.Count <= 0) {
            return false;
        }

        if(StuffObject<GameInfo>.Stuff.roleData.step < StuffObject<StaticData>.Stuff.GuideStepTable.Count) {
            return false;
        }

        // Mirrors checkBindReward: while a bind reward is pending, the announcement waits so the
        // reward dialog comes first.
        if (BindService.IsAlreadyBindFB && StuffObject<GameInfo>.Stuff.roleData.bindAward < 1) {
            return false;
        }

        DateTime now = System.DateTime.Now;
        // Year*10000 + month*100 + day gives a yyyymmdd integer, one distinct value per local
        // calendar day.
        int todayN = now.Year * 10000 + now.Month * 100 + now.Day;
        
        if (PlayerPrefs.GetInt("showAnnounceTodayN", 0) == todayN) {
            return false;
        }
        // The day is recorded before navigating, so the announcement counts as shown for today
        // even if this call is the first of several quick refreshes.
        PlayerPrefs.SetInt("showAnnounceTodayN", todayN);
        
        StuffObject<UIEngine>.Stuff.Forward<AnnounceBoardPage>();
        hasShowAnnounce = true;
        return true;
    }

    private void refreshAD()
    {
        int adTurnNum = (int)StuffObject<StaticData>.Stuff.BaseTable["adTurnNum"];
        // A null adTime is treated as no ads watched today, so the full adTurnNum allowance from
        // BaseTable is shown.
        int remainTimes = StuffObject<GameInfo>.Stuff.dailyManager.Today.adTime == null
        ? adTurnNum
        : StuffObject<GameInfo>.Stuff.dailyManager.Today.adTime.remainTimes();
        if (remainTimes <= 0) {
            texAdTimes.text = "";
            texAdGold.text = Localization.Get("PI_NO_AD");
            imgAdTimes.gameObject.SetActive(false);
        }else{
            texAdTimes.text = remainTimes.ToString();
            imgAdTimes.gameObject.SetActive(true);
            // The gold hint shows the first item of AdRewardTable row "1", whatever the remaining
            // count.
            AdRewardRow r = StuffObject<StaticData>.Stuff.AdRewardTable[ "1"];
            texAdGold.text = "+" + r.item[ 0 ].num;
        }
    }

    void refreshDice()
    {
        // Sums each WcNumsTable row's earned dice. The earned count is the daily counter / arg *
        // num with integer division first, capped at max; the dice used today are then subtracted.
        // Example: login 3, arg 2, num 1, max 5 gives 3/2*1 = 1.
        int times = 0;
        List<WcNumsRow> rows = StuffObject<StaticData>.Stuff.WcNumsTable.RowList;
        for (int i = 0; i < rows.Count; i++)
        {
            int tempNum = 0;
            // Rows whose key matches none of the four branches add 0.
            if (rows[i].key == "login")
            {
                tempNum = StuffObject<GameInfo>.Stuff.dailyManager.Today.login / rows[i].arg * rows[i].num;
            }
            else if (rows[i].key == "battle")
            {
                tempNum = StuffObject<GameInfo>.Stuff.dailyManager.Today.battle / rows[i].arg * rows[i].num;
            }
            else if (rows[i].key == "wcShare")
            {
                tempNum = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcShare / rows[i].arg * rows[i].num;
            }
            else if (rows[i].key == "wcAd")
            {
                tempNum = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcAd / rows[i].arg * rows[i].num;
            }

            tempNum = tempNum > rows[i].max ? rows[i].max : tempNum;
            times = times + tempNum;
        }

        int wcUse = StuffObject<GameInfo>.Stuff.dailyManager.Today.wcUse;
        times -= wcUse;
        if (times <= 0)
        {
            goDiceTimes.SetActive(false);
        }
        else
        {
            goDiceTimes.SetActive(true);
            textDiceTims.text = times.ToString();
        }
    }

    private void RefreshTurnLottery() {
        // GetPower is asked for the lottery's sub item. When it returns null, the daily allowance
        // for the player's level is shown instead; otherwise the item's positive val is shown, and
        // the badge is hidden when val is 0 or less.
        ItemInfo item = StuffObject<GameInfo>.Stuff.itemManager.GetPower(StuffObject<StaticData>.Stuff.LotteryTable[ "subItem" ],StuffObject<GameInfo>.Stuff.roleData);
        if(item == null){
            turnLotteryTimes.SetActive(true);
            int itemID = StuffObject<StaticData>.Stuff.LotteryTable["subItem"];
            TicketRow tr = StuffObject<StaticData>.Stuff.TicketTable[itemID];
            LevelRow lr = StuffObject<StaticData>.Stuff.LevelTable[ StuffObject<GameInfo>.Stuff.roleData.lv ];
            // tr.mv must name a public field of LevelRow holding a boxed int, because the value is
            // unboxed with a direct (int) cast.
            System.Reflection.FieldInfo fieldInfo = lr.GetType().GetField(tr.mv);
            int dailyTimes = (int)fieldInfo.GetValue(lr);
            textTLTims.text = dailyTimes.ToString();
        }else if(item != null && item.val > 0){
            turnLotteryTimes.SetActive(true);
            textTLTims.text = item.val.ToString();
        }else{
            turnLotteryTimes.SetActive(false);
        }
    }

    private void onHeadClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<RoleInfoPage>(StuffObject<GameInfo>.Stuff.roleData);
    }

    private void onNoAdClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
    }

    private void onSettingClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<SettingPage>();
    }

    private void onPlyOffLindeClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Sends the fixed parameter string "1&-1" to BattleSearchPage.
        string param = "1" + "&" + "-1";
        StuffObject<UIEngine>.Stuff.Forward<BattleSearchPage>(param);
    }

    private void onPlayOnLIneClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<BattleReadyPage>();
    }

    private void onStoreClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Any StorePage already on the UI stack is removed before a new one is forwarded to.
        StuffObject<UIEngine>.Stuff.RemoveFromStack<StorePage>();
        StuffObject<UIEngine>.Stuff.Forward<StorePage>();

        Util.SendStatistics("MainPageStore");
    }

    private void onDianZan()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        Application.OpenURL(Localization.Get("PI_MAIN_ZAN"));
    }

    private void onFBLinkClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        Application.OpenURL(Localization.Get("PI_FB_FANS"));
        Util.SendStatistics("FBFans");
    }

    private void onShareClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");

        string msg = Localization.Get("PI_MAIN_SHARE");
        SystemShare.Share(Localization.Get("PI_SHARE_TITLE"), msg, Localization.Get("PI_SHARE_NAME"));

        Util.SendStatistics("MainPageShare");
    }

    private void onInviteClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<InvitePage>();
        Util.SendStatistics("MainPageInvite");
    }

    private void onRankClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<RankingLstPage>();

        Util.SendStatistics("MainPageRank");
    }

    private void onDiceClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<DicePage>();
        Util.SendStatistics("MainPageDice");
    }

    private void onZPClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<TurnLotteryPage>();
        Util.SendStatistics("MainPageZhuanPan");
    }

    private void onCTClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // A crazyTreasureOpen value of 0 in BaseTable only shows a notice and never opens the
        // page.
        if ((int) StuffObject<StaticData>.Stuff.BaseTable["crazyTreasureOpen"] == 0) {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_CRAZY_TREASURE_NOT_OPEN"));
            return;
        }
        
        StuffObject<UIEngine>.Stuff.Forward<CrazyTreasurePage>();
    }

    private void onTicketInfoClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<RuleInfoPage>("PI_COUPONS_INFO");
    }

    private async void onPlayADClick() {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        int adTurnNum = (int)StuffObject<StaticData>.Stuff.BaseTable["adTurnNum"];
        // The remaining count is worked out the same way as in refreshAD.
        int times = StuffObject<GameInfo>.Stuff.dailyManager.Today.adTime == null
        ? adTurnNum
        : StuffObject<GameInfo>.Stuff.dailyManager.Today.adTime.remainTimes();
        // The ReduceAdTime request with type "1" is sent only when exactly 5 views remain and
        // adTime exists. A null adTime with adTurnNum 5 also gives times 5, but skips this
        // request.
        if (times == 5 && StuffObject<GameInfo>.Stuff.dailyManager.Today.adTime != null)
        {
            Dictionary<string, string> requestX = new Dictionary<string, string>();
            requestX["type"] = "1";
            await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.ReduceAdTime, requestX);
        }
        // After a fully watched ad, NormalAd is reported and then ADWatchPage opens; a failed or
        // cancelled ad opens nothing. With no views left, ADWatchPage opens directly.
        if (times > 0)
        {
            if (await PlayAdAsync())
            {
                Dictionary<string, string> request = new Dictionary<string, string>();
                request["time"] = "1";
                await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.NormalAd, request);

                StuffObject<UIEngine>.Stuff.Forward<ADWatchPage>();
            }
        }
        else
        {
            StuffObject<UIEngine>.Stuff.Forward<ADWatchPage>();
        }
    }

    /// <summary>
    /// Shows a cancelable blocking overlay while a rewarded video loads, then shows the video.
    /// Returns true only when loading succeeds, the player has not closed the overlay, and showing
    /// ends in neither Fail nor Cancel.
    /// </summary>
    public static async Task<bool> PlayAdAsync()
    {
        Debug.Log("PlayAdAsync process:");

        Debug.Log("loading ad...");

        CancelableBlockFloating cb = StuffObject<UIEngine>.Stuff.ShowFloating<CancelableBlockFloating>();
        bool canceled = false;
        // Closing the overlay only sets a flag; the load keeps running and its result is thrown
        // away afterwards.
        cb.OnCloseButton = () =>
        {
            StuffObject<UIEngine>.Stuff.HideFlaoting<CancelableBlockFloating>();
            canceled = true;
        };

        Result<Status2> loadResult = await VideoAdService.LoadNewAdAsync();
        // A failed load after the player cancelled skips the error dialog and falls through to the
        // canceled return below.
        if (loadResult.status == Status2.Fail && !canceled)
        {
            string reason = Localization.Get(loadResult.errorMsg);
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", reason);
            StuffObject<UIEngine>.Stuff.HideFlaoting<CancelableBlockFloating>();
            return false;
        }

        if (canceled)
        {
            return false;
        }

        StuffObject<UIEngine>.Stuff.HideFlaoting<CancelableBlockFloating>();
        Debug.Log("show ad...");
        Result<Status3> showResult = await VideoAdService.ShowAdAsync();
        if (showResult.status == Status3.Fail)
        {
            return false;
        }

        if (showResult.status == Status3.Cancel)
        {
            return false;
        }

        Debug.Log("User has been watched vedio AD");

        return true;
    }

    /// <summary>
    /// Returns true at once; the exit confirmation runs on its own and quits only if the dialog
    /// resolves true.
    /// </summary>
    public override bool OnGlobleBack()
    {
        RequestToExitAsync();

        return true;
    }

    public async void RequestToExitAsync() {
        if (await Util.ExitDialog()) {
            Application.Quit();
        }
    }

    private void onQuitClick()
    {
        // Reuses the back-button exit path, then logs the statistic without waiting for the
        // dialog.
        OnGlobleBack();
        Util.SendStatistics("MainPageQuit");
    }

    /// <summary>
    /// Not registered in Start; navigates by page name string rather than by generic type.
    /// </summary>
    public void BtnEnterBattleRoom()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward("BattleRoomPage");
    }
}
