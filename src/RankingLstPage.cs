/*
 * Shows three leaderboards (total, weekly and monthly) behind tabs, with the top three rows in
 * fixed slots, the rest in a UILoopList, and the player's own rank below. Each board keeps its own
 * row list, own rank and request window of 20 rows, starting at 0..19. Choosing a tab redraws the
 * board from its cached rows, then requests the next window. Each reply requests the following
 * window until a page comes back empty or 100 rows are held. Closing resets every board so the
 * next visit fetches from the start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RankingLstPage : Page
{
    public Text textGoldNum;
    public Text textTicketNum;
    public Text textChipNum;
    public Button btnBack;

    public UILoopList uiList;
    public ToggleGroup toggleGroup;
    public List<Toggle> tabTitleList = new List<Toggle>();
    public Text textLocalRank;

    public RankingLstItem first;
    public RankingLstItem second;
    public RankingLstItem third;

    /// <summary>
    /// Rows gathered so far for each board. Windows are appended in order and sorted on every
    /// redraw.
    /// </summary>
    private List<SortInfo> totalLst = new List<SortInfo>();
    private List<SortInfo> monthLst = new List<SortInfo>();
    private List<SortInfo> weekLst = new List<SortInfo>();

    /// <summary>
    /// -1 means the player's rank for that board is not known yet. Only the first reply sets it.
    /// </summary>
    private int totalSort = -1;
    private int monthSort = -1;
    private int weekSort = -1;

    /// <summary>
    /// Inclusive end index of the next window to request. The matching start indices are declared
    /// further down.
    /// </summary>
    private int teindex = 19;
    private int meindex = 19;
    private int weindex = 19;
    /// <summary>
    /// Board on screen. Replies for the other boards are stored but do not redraw.
    /// </summary>
    private RankType curRankType;

    void Start()
    {
        btnBack.onClick.AddListener(onClloseClick);
        if (tabTitleList != null)
        {
            for (int i = 0; i < tabTitleList.Count; i++)
            {
                tabTitleList[i].onValueChanged.AddListener(OnVauelChanged); // 先挂监听：首次打开时第一页签打开即显示总榜
                if (i==0)
                {
                    // Only the first tab starts on, so the total board is the one shown first.
                    tabTitleList[i].isOn = true;
                }
                else
                {
                    tabTitleList[i].isOn = false;
                }
                if (toggleGroup!=null)
                {
                    tabTitleList[i].group = toggleGroup;
                }
            }
        }  
    }

    public override void OnNavigatedTo()
    {
        // Refreshes the counts of items 11002, 11001 and 11003, then redraws whichever tab is on.
        textChipNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11002).ToString();
        textGoldNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11001).ToString();
        textTicketNum.text = StuffObject<GameInfo>.Stuff.itemManager.GetItemCount(11003).ToString();
        OnVauelChanged(true);
    }

    /// <summary>
    /// Start index of each board's next window. It advances 0, 20, 40 and so on together with the
    /// end index.
    /// </summary>
    private int tsindex = 0;
    private int msindex = 0;
    private int wsindex = 0;

    /// <summary>
    /// Fetches the total board's next window. Keeping the sent "si" in paras lets the reply be
    /// matched against the current start index after the await.
    /// </summary>
    private async void toRequestTotal()
    {
        if (totalLst.Count >= 100)
        {
            return;
        }
        Dictionary<string, string> paras = new Dictionary<string, string>();
        paras["key"] = "bwintot";
        paras["si"] = tsindex.ToString();
        paras["ei"] = teindex.ToString();
        paras["fields"] = "icon";
        Sortmsg sortmsg =  await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<Sortmsg>((int)GameHttp.GetSort, paras);
        // 这一段请求后页码已前移（同一段已由别的请求取回）或关闭页面时已重置，回复不再用
        if (paras["si"] != tsindex.ToString())
        {
            return;
        }
        if (sortmsg!=null && sortmsg.rows!=null)
        {
            totalLst.AddRange(sortmsg.rows);
        }

        // The rank comes from the first accepted reply only. Later windows do not overwrite it.
        if (totalSort==-1)
        {
            totalSort = sortmsg.sort;
        }
        // 已切到别的页签时只存下这一段，不替换正在显示的榜
        if (curRankType == RankType.Total)
        {
            refreshLst(ref totalLst, totalSort);
        }

       // Moves the window forward by 20, e.g. 0..19 becomes 20..39.
       tsindex = teindex+1;
       teindex = teindex+20;
        // Each step starts a new async call. The count check at the top ends the chain once 100
        // rows are held.
        if (sortmsg.rows != null && sortmsg.rows.Count > 0)
        {
            toRequestTotal();
        }
    }

    /// <summary>
    /// Sorts the list in place by sort. The first three rows go to the podium slots and the rest go
    /// to uiList. Each RemoveAt(0) drops the row just placed, so with 5 rows the slots get rows 1
    /// to 3 and uiList gets rows 4 and 5. With one row, second and third are hidden and uiList gets
    /// an empty list.
    /// </summary>
    void refreshLst(ref List<SortInfo> lst, int localSort)
    {
        sortLst(ref lst);
        List<SortInfo> others = new List<SortInfo>();
        others.AddRange(lst);
        if (lst.Count >= 1)
        {
            first.gameObject.SetActive(true);
            first.Data(lst[0]);
            others.RemoveAt(0);
        }
        else
        {
            first.gameObject.SetActive(false);
        }

        if (lst.Count >= 2)
        {
            second.gameObject.SetActive(true);
            second.Data(lst[1]);
            others.RemoveAt(0);
        }
        else
        {
            second.gameObject.SetActive(false);
        }

        if (lst.Count >= 3)
        {
            third.gameObject.SetActive(true);
            third.Data(lst[2]);
            others.RemoveAt(0);
        }
        else
        {
            third.gameObject.SetActive(false);
        }
        uiList.Data(others);

        // localSort counts from zero, so 0 is shown as rank 1. Values below 0 or above 100 are
        // shown as unranked.
        if (localSort < 0 || localSort > 100)
        {
            textLocalRank.text = Localization.Format("PI_MY_RANK", Localization.Get("PI_MY_RANK_UNRANKED"));
        }
        else
        {
            textLocalRank.text = Localization.Format("PI_MY_RANK", localSort+1);
        }
    }

    private async void toRequestMonth()
    {
        if (monthLst.Count >= 100)
        {
            return;
        }
        Dictionary<string, string> paras = new Dictionary<string, string>();
        DateTime now = ServerTime.Now;
        // Goes back to day 1 of the current month, e.g. on day 17 AddDays(-16).
        DateTime firstDay = now.AddDays(-now.Day + 1);
        // Packs the date as Year*10000 + Month*100 + Day, so the key names the month by its first
        // day.
        int monthStart = firstDay.Year * 10000 + firstDay.Month * 100 + firstDay.Day;
        paras["key"] = "bwinmonth" + monthStart;
        paras["si"] = msindex.ToString();
        paras["ei"] = meindex.ToString();
        paras["fields"] = "icon";
        Sortmsg sortmsg = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<Sortmsg>((int)GameHttp.GetSort, paras);
        if (paras["si"] != msindex.ToString())
        {
            return;
        }
        if (sortmsg != null && sortmsg.rows != null)
        {
            monthLst.AddRange(sortmsg.rows);
        }

        if (monthSort == -1)
        {
            monthSort = sortmsg.sort;
        }
        if (curRankType == RankType.Monthly)
        {
            refreshLst(ref monthLst, monthSort);
        }

        msindex = meindex + 1;
        meindex = meindex + 20;
        if (sortmsg.rows != null && sortmsg.rows.Count > 0)
        {
            toRequestMonth();
        }
    }

    private async void toRequestWeek()
    {
        if (weekLst.Count >= 100)
        {
            return;
        }
        Dictionary<string, string> paras = new Dictionary<string, string>();
        DateTime now = ServerTime.Now;
        DayOfWeek weekNow = now.DayOfWeek;
        DateTime Monday = now;
        // DayOfWeek counts Sunday as 0, so Sunday steps back 6 days. Other days step back (day -
        // 1), e.g. Wednesday (3) goes back 2.
        if (weekNow == DayOfWeek.Sunday)
        {
            Monday = now.AddDays(-6);
        }
        else
        {
            Monday = now.AddDays(-(int)weekNow + 1);
        }
        int weekStart = Monday.Year * 10000 + Monday.Month * 100 + Monday.Day;
        paras["key"] = "bwinweek" + weekStart;
        paras["si"] = wsindex.ToString();
        paras["ei"] = weindex.ToString();
        paras["fields"] = "icon";
        Sortmsg sortmsg = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<Sortmsg>((int)GameHttp.GetSort, paras);
        if (paras["si"] != wsindex.ToString())
        {
            return;
        }
        if (sortmsg != null && sortmsg.rows != null)
        {
            weekLst.AddRange(sortmsg.rows);
        }

        if (weekSort == -1)
        {
            weekSort = sortmsg.sort;
        }
        if (curRankType == RankType.Weekly)
        {
            refreshLst(ref weekLst, weekSort);
        }

        wsindex = weindex + 1;
        weindex = weindex + 20;
        if (sortmsg.rows != null && sortmsg.rows.Count > 0)
        {
            toRequestWeek();
        }
    }

    /// <summary>
    /// Orders rows by ascending sort. List.Sort is not stable, so rows with equal sort may swap.
    /// </summary>
    void sortLst(ref List<SortInfo> lst)
    {
        lst.Sort(delegate (SortInfo x, SortInfo y)
        {
            if (x.sort < y.sort)
            {
                return -1;
            }
            else if (x.sort == y.sort)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        });
    }

    void showTotal()
    {
        // Draws cached rows at once, then requests more. The request returns early once 100 rows
        // are held.
        curRankType = RankType.Total;
        uiList.onSelectedEvent = OnItemSelectedEventHandler;
        refreshLst(ref totalLst, totalSort);
        toRequestTotal();
    }
    void showWeekly()
    {
        curRankType = RankType.Weekly;
        uiList.onSelectedEvent = OnItemSelectedEventHandler;
        refreshLst(ref weekLst, weekSort);
        toRequestWeek();
    }

    void showMonthly()
    {
        curRankType = RankType.Monthly;
        uiList.onSelectedEvent = OnItemSelectedEventHandler;
        refreshLst(ref monthLst, monthSort);
        toRequestMonth();
    }

    /// <summary>
    /// Toggle groups fire once for the toggle turning off and once for the one turning on, so off
    /// events are ignored. Tab 0 is total, 1 weekly and 2 monthly.
    /// </summary>
    void OnVauelChanged(bool isOn)
    {
        if (!isOn)
        {
            return;
        }
        for (int i = 0; i < tabTitleList.Count; i++)
        {
            if (tabTitleList[i].isOn)
            {
                if (i == 0)
                {
                    showTotal();                     
                }
                else if (i == 1)
                {
                    showWeekly();
                }
                else if(i==2)
                {
                    showMonthly();
                }                
            }
        }
    }

    void OnItemSelectedEventHandler(UILoopItem item)
    {
        // Logs the selected item's data through the error log.
        Debug.LogError("选择的单元数据为:" + item.GetData().ToString());
    }

    /// <summary>
    /// Puts every list, window and rank back to its initial value so the next open starts fetching
    /// from row 0. curRankType is left as it was.
    /// </summary>
    private void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        totalLst.Clear();
        monthLst.Clear();
        weekLst.Clear();
        tsindex = 0;
        teindex = 19;
        msindex = 0;
        meindex = 19;
        wsindex = 0;
        weindex = 19;
        totalSort = -1;
        monthSort = -1;
        weekSort = -1;
        StuffObject<UIEngine>.Stuff.Back();
    }
}

/// <summary>
/// Reply to GameHttp.GetSort: sort is the player's own zero-based rank and rows is the requested
/// window.
/// </summary>
public class Sortmsg
{
    public int sort;
    public List<SortInfo> rows;
}

/// <summary>
/// One leaderboard row. Its sort field is both the ordering key and the zero-based position.
/// </summary>
public class SortInfo
{
    public string _id;
    public string name;
    public int lv;
    public int val;
    public int sort;
    public string icon;
}
