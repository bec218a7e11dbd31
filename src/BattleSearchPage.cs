/*
 * Runs the matchmaking wait screen for a battle. On navigation it clears the four player slots,
 * reads a "color&mode" parameter, registers the local player with BattleManager.ins and starts a
 * once-per-second elapsed-time counter. One second later waitConnect either creates a local room
 * (mode -1) or connects to a room, then gives BattleManager two callbacks: RefreshPlayerInfo fills
 * the third slot when an opponent arrives, and StartGame plays the entry effects and moves to
 * BattlePage. Cancelling works only once waitTimeValue seconds have passed and before StartGame.
 * OnNavigatedTo and the methods after it depend on Awake having cached the slot components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class BattleSearchPage : Page
{
    public GameObject player1;
    Image player1HeadImage;
    Text player1NameText;
    Image player1BKGImage;

    public GameObject player2;
    Image player2HeadImage;
    Text player2NameText;
    Image player2BKGImage;

    public GameObject player3;
    Image player3HeadImage;
    Text player3NameText;
    Image player3BKGImage;

    public GameObject player4;
    Image player4HeadImage;
    Text player4NameText;
    Image player4BKGImage;


    public Text cancelTimeTex;
    public GameObject cancelTimeObj;
    public Button BtnCancel;
    public Image BtnCancelImage;
    public Text winnerCoinText;

    /// <summary>
    /// Seconds that must elapse before cancelling unlocks; InitPage resets it to 10 on each visit.
    /// </summary>
    private int waitTimeValue = 10;
    /// <summary>
    /// A value of -1 makes waitConnect create a local room, and values above 0 index
    /// BattleTypesTable in InitPage.
    /// </summary>
    private int selectModeID = -1;

    private int selectColorID = -1;
    /// <summary>
    /// Colors 1 to 4, rotated by RefreshListBKG so the selected color comes first; the rotated list
    /// is then handed to BattleManager.ins.colorList.
    /// </summary>
    private List<int> colorList = new List<int>();

    /// <summary>
    /// Makes Awake's child lookups run only once.
    /// </summary>
    private bool IsInitMember = false;
    /// <summary>
    /// IsCanCancel and IsEnterGame together gate BtnCancelEvent; OnNavigatedTo clears both on each
    /// visit.
    /// </summary>
    private bool IsCanCancel = false;
    private bool IsEnterGame = false;
    /// <summary>
    /// Elapsed seconds shown in cancelTimeTex, advanced by RefreshTime.
    /// </summary>
    private int currentTime = 0;

    public GameObject TempUserIcon;
    public GameObject EnterFxRoot;
    public Animation EnterFxAnim;

    public GameObject player1CoinFx;
    public GameObject player2CoinFx;
    public GameObject TopInfoPanel;
    public override bool OnGlobleBack()
    {
        return true;
    }
    void Awake()
    {
        if (!IsInitMember)
        {
            // Each slot object needs children named "head", "name" and "BKG"; if one is missing,
            // Find returns null and the GetComponent call throws a NullReferenceException.
            player1HeadImage = player1.transform.Find("head").GetComponent<Image>();
            player1NameText = player1.transform.Find("name").GetComponent<Text>();
            player1BKGImage = player1.transform.Find("BKG").GetComponent<Image>();

            player2HeadImage = player2.transform.Find("head").GetComponent<Image>();
            player2NameText = player2.transform.Find("name").GetComponent<Text>();
            player2BKGImage = player2.transform.Find("BKG").GetComponent<Image>();

            player3HeadImage = player3.transform.Find("head").GetComponent<Image>();
            player3NameText = player3.transform.Find("name").GetComponent<Text>();
            player3BKGImage = player3.transform.Find("BKG").GetComponent<Image>();

            player4HeadImage = player4.transform.Find("head").GetComponent<Image>();
            player4NameText = player4.transform.Find("name").GetComponent<Text>();
            player4BKGImage = player4.transform.Find("BKG").GetComponent<Image>();
            IsInitMember = true;
        }
    }
    public override void OnNavigatedTo()
    {
        player1HeadImage.enabled = false;
        player1NameText.text = "";
        player2HeadImage.enabled = false;
        player2NameText.text = "";
        player3HeadImage.enabled = false;
        player3NameText.text = "";
        player4HeadImage.enabled = false;
        player4NameText.text = "";
        IsCanCancel = false;
        IsEnterGame = false;
        // The third slot stays hidden, with TempUserIcon shown in its place, until
        // RefreshPlayerInfo reports an opponent.
        player3.gameObject.SetActive(false);
        TempUserIcon.gameObject.SetActive(true);
        // The grey tint marks cancel as unavailable; RefreshTime turns it white when cancelling
        // unlocks.
        BtnCancelImage.color = Color.grey;

        if (param != null)
        {
            // The parameter is expected as "color&mode"; for example "2&-1" gives color 2 and a
            // local room. A non-numeric part or a missing mode throws. With a null param, the
            // previous selections are kept.
            string[] ParamList = param.ToString().Split('&');
            selectColorID = int.Parse(ParamList[0]);
            selectModeID = int.Parse(ParamList[1]);
        }
        InitPage();
    }

    public void InitPage()
    {
        // selfPlayer must be set here, before RefreshListBKG reads its icon and name for the first
        // slot.
        PlayerInfo player1Info = new PlayerInfo();
        player1Info.hp = 5;
        player1Info.name = GameInfo.Stuff.roleData.name;
        player1Info.uid = GameInfo.Stuff.roleData._id;
        player1Info.Color = selectColorID;
        player1Info.icon = GameInfo.Stuff.roleData.Icon;
        player1Info.coin = GameInfo.Stuff.itemManager.Coin;
        player1Info.union = GameInfo.Stuff.roleData.union;
        BattleManager.ins.selfPlayer = player1Info;

        BattleManager.ins.roomID = selectModeID;

        this.currentTime = 0;
        this.waitTimeValue = 10;
        cancelTimeObj.SetActive(true);
        // Cancelling any earlier repeat first keeps a return visit from running two RefreshTime
        // timers at once.
        CancelInvoke("RefreshTime");
        InvokeRepeating("RefreshTime", 0, 1);
        RefreshTime();

        // This has to come before the next line, because RefreshListBKG replaces colorList with a
        // new list and the manager should receive the rotated one.
        RefreshListBKG();
        BattleManager.ins.colorList = colorList;
        StartCoroutine(waitConnect());
        if (selectModeID > 0)
        {
            // For online modes, the winner's coin text comes from entry 1 of the mode's coin
            // array.
            var battleComData = StaticData.Stuff.BattleTypesTable[selectModeID];
            winnerCoinText.text = battleComData.coin[1].ToString();
            TopInfoPanel.SetActive(true);
        }
        else
        {
            // For offline play, the reward shows only while today's offlineBattle count is below
            // the offlineRewardNum cap; for example, with a cap of 3 and 3 battles already played,
            // the text reads "0" and the panel is hidden.
            var perReward = (int)(StaticData.Stuff.BaseTable["offlineRewardNum"]);
            if (GameInfo.Stuff.dailyManager.Today.offlineBattle < perReward)
            {
                winnerCoinText.text = StaticData.Stuff.BaseTable["offlineRewardItemNum"].ToString();
                TopInfoPanel.SetActive(true);
            }
            else
            {
                winnerCoinText.text = "0";
                TopInfoPanel.SetActive(false);
            }
        }

        BtnCancel.gameObject.SetActive(true);
        EnterFxRoot.gameObject.SetActive(false);
        player1CoinFx.SetActive(false);
        player2CoinFx.SetActive(false);
    }

    IEnumerator waitConnect()
    {
        // After a one-second pause, the room call is made first, and the callbacks are assigned
        // only after that call returns.
        yield return new WaitForSeconds(1f);
        if (selectModeID == -1)
        {
            BattleManager.ins.CreateLocalRoom();
        }
        else
        {
            BattleManager.ins.ConnectRoom();
        }
        BattleManager.ins.delegateOnlinePlayer = RefreshPlayerInfo;
        BattleManager.ins.delegateStartGame = StartGame;
    }

    public void RefreshListBKG()
    {
        // Rotation example: for selected color 3, leftList is [3,4] and rightList is [1,2], so the
        // result is [3,4,1,2]; slot 1 gets userbg-3 and slot 4 gets userbg-2. A color outside 1 to
        // 4 makes FindIndex return -1, and GetRange then throws.
        colorList = new List<int>();
        colorList.Add(1);
        colorList.Add(2);
        colorList.Add(3);
        colorList.Add(4);
        int positionIndex = colorList.FindIndex(it => it == selectColorID);
        var leftList = colorList.GetRange(positionIndex, colorList.Count - positionIndex);
        var rightList = colorList.GetRange(0, positionIndex);
        var ResultList = leftList;
        ResultList.AddRange(rightList);
        // GetRange returns new lists, so clearing colorList leaves ResultList intact for the copy
        // back.
        colorList.Clear();
        colorList.AddRange(ResultList);
        player1BKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "userbg-" + colorList[0]);
        player2BKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "userbg-" + colorList[1]);
        player3BKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "userbg-" + colorList[2]);
        player4BKGImage.sprite = Single<ResLoader>.Instance.loadSprite("BattleAtlas", "userbg-" + colorList[3]);

        player1HeadImage.enabled = true;
        Util.setHeadIcon(player1HeadImage, BattleManager.ins.selfPlayer.icon);
        player1NameText.text = BattleManager.ins.selfPlayer.name;
    }

    public void RefreshPlayerInfo(PlayerInfo info)
    {
        // The opponent always goes into the third slot, and the placeholder icon is hidden.
        TempUserIcon.gameObject.SetActive(false);
        player3.gameObject.SetActive(true);
        player3HeadImage.enabled = true;
        player3NameText.text = info.name;
        Util.setHeadIcon(player3HeadImage, info.icon);

    }

    public void RefreshTime()
    {
        // With waitTimeValue 10, the unlock happens on the call where currentTime has reached 10,
        // which is after ten increments; the counter keeps running after that.
        if (this.currentTime >= waitTimeValue && !this.IsCanCancel)
        {
            BtnCancelImage.color = Color.white;
            this.IsCanCancel = true;
        }
        currentTime++;
        cancelTimeTex.text = TimeSpan.FromSeconds(currentTime).ToStringMinute();
    }

    public void BtnCancelEvent()
    {
        // Clicks are ignored before the unlock and after StartGame has begun the transition.
        if (!IsCanCancel || IsEnterGame)
            return;
        BattleManager.ins.LeaveRoomRequest();
        BattleManager.ins.Clear();
        UIEngine.Stuff.Back();
        VideoMgr.Stuff.PlaySE("close");
    }

    public void StartGame()
    {
        Debug.Log("StartGame");
        // Cancelling stays locked for the rest of this visit; only OnNavigatedTo clears these
        // flags.
        IsCanCancel = false;
        IsEnterGame = true;
        StartCoroutine(waitStart());
    }


    IEnumerator waitStart()
    {
        // Hides the timer and cancel button and flies coin effects from slots 1 and 2 to
        // EnterFxRoot over 0.5 s, hiding each one on arrival. It then plays the box animation and
        // opens BattlePage 1.5 s later, about 2 s in total.
        cancelTimeObj.SetActive(false);
        EnterFxRoot.SetActive(true);
        BtnCancel.gameObject.SetActive(false);
        player1CoinFx.SetActive(true);
        player2CoinFx.SetActive(true);
        player1CoinFx.transform.position = player1.transform.position;
        player2CoinFx.transform.position = player2.transform.position;
        player1CoinFx.transform.DOMove(EnterFxRoot.transform.position, 0.5f).OnComplete(() =>
        {
            player1CoinFx.SetActive(false);
        });
        player2CoinFx.transform.DOMove(EnterFxRoot.transform.position, 0.5f).OnComplete(() =>
        {
            player2CoinFx.SetActive(false);
        });
        yield return new WaitForSeconds(0.5f);
        EnterFxAnim.Play("EnterFx_box_001");
        yield return new WaitForSeconds(1.5f);
        UIEngine.Stuff.Forward("BattlePage");
    }

}
