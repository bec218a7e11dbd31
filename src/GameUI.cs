/*
 * Each time the top UI page changes, this first runs the guide check and then decides whether to
 * show an interstitial ad. The ad is skipped while the player is in the guide, during a count of
 * ignored changes, for pages with no config row and for each page's first protect visits. Beyond
 * those checks it shows with a per-page chance when an ad is loaded and the network is reachable.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameUI
{
    private static Dictionary<string, int> protectDic = new Dictionary<string, int>();

    /// <summary>
    /// Number of upcoming top-page changes to ignore after an ad is shown; it is set from
    /// randomADlimit and drops by one for each change that is ignored.
    /// </summary>
    private static int globleIgnoreChnage = 0;

    public static void Init()
    {
        StuffObject<UIEngine>.Stuff.TopPageChanged += OnTopPageChanged;
    }

    private static void OnTopPageChanged(Page newTop)
    {
        Debug.Log("[GameUI] TopPageChanged To: " + newTop.name);
		//引导界面屏蔽掉新手引导触发
        if(newTop.name != "GuidePage")
        {
            GuideCtr.CheckGuide(newTop.name);
        }

        // 新手引导中跳过全局效果
        if (StuffObject<GameInfo>.Stuff.roleData != null && 
			StuffObject<GameInfo>.Stuff.roleData.step < StuffObject<StaticData>.Stuff.GuideStepTable.Count)
        {
            Debug.Log("[GameUI] in guide.");
            return;
        }

        // 某些界面处理此效果 如体验结算界面的inter模拟点击
        if (globleIgnoreChnage > 0)
        {
            Debug.Log("[GameUI] in globleIgnoreChnage.");
            globleIgnoreChnage--;
            return;
        }

        string pageName = newTop.name;
        RandomADRow row = StuffObject<StaticData>.Stuff.RandomADTable.TryGet(pageName, null);
        if (row == null)
        {
            Debug.Log("[GameUI] not config.");
            return;
        }

        int protectedCount = GetProtectedCount(pageName);
        int protectTarget = row.protect;
        // With protect 2, the first two visits to a page only raise its count, and the third visit
        // is the first that can show an ad.
        if (protectedCount < protectTarget)
        {
            Debug.Log("[GameUI] in page protected.");
            IncreaseProtectedCount(pageName);
            return;
        }

        bool random = RandomBool(row.val);
        bool adLoaded = InterAdSerevice.IsLoaded;
        if (adLoaded && random)
        {
            if(Application.internetReachability != NetworkReachability.NotReachable)
            {
                InterAdSerevice.Show();
                globleIgnoreChnage = (int)StuffObject<StaticData>.Stuff.BaseTable["randomADlimit"];
            }
        }
        else
        {
            Debug.Log($"[GameUI] show ad fail isLoaded: {adLoaded}, show: {random}");
        }
    }

    private static bool RandomBool(int wanFenBi)
    {
        // Random.Range with int arguments leaves out the maximum and returns 0 to 9999, so a value
        // of 2500 is a 25% chance and 10000 or more always passes.
        if (Random.Range(0, 10000) < wanFenBi)
        {
            return true;
        }
        return false;
    }

    private static int GetProtectedCount(string pageName)
    {
        if (!protectDic.ContainsKey(pageName))
        {
            return 0;
        }

        return protectDic[pageName];
    }

    private static void IncreaseProtectedCount(string pageName)
    {
        if (!protectDic.ContainsKey(pageName))
        {
            protectDic[pageName] = 1;
            return;
        }

        int count = protectDic[pageName];
        count++;
        protectDic[pageName] = count;
    }
}
