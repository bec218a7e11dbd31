/*
 * Ad reward page that shows the reward amount from row "1" of AdRewardTable and how many views are
 * left today. The watch button appears only on the ExADWatchPage instance. A successful ad view
 * reports GladTime to the server and then goes back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 看广告奖励页：显示每次奖励与今日剩余次数。
// 以 "ExADWatchPage" 预制打开时（对战失败且金币不足）提供看广告领取救济金（110）。
public class ADWatchPage : Page
{
    public Button btnClose;
    public Button btnWatch;
    public Text textReward;
    public Text textTimes;

    void Start()
    {
        btnClose.onClick.AddListener(onCloseClick);
        btnWatch.onClick.AddListener(onWatchClick);
    }

    /// <summary>
    /// One script drives both prefabs. Only the instance whose GameObject is named ExADWatchPage
    /// counts glad-time views and offers the watch button.
    /// </summary>
    private bool IsExtra => gameObject.name == "ExADWatchPage";

    public override void OnNavigatedTo()
    {
        AdRewardRow r = StuffObject<StaticData>.Stuff.AdRewardTable["1"];
        textReward.text = "+" + r.item[0].num;

        var today = StuffObject<GameInfo>.Stuff.dailyManager.Today;
        int remain;
        if (IsExtra)
        {
            // The remaining count is the BaseTable adNocoinNum limit minus today's count; for
            // example, a limit of 3 with gladTime 1 shows 2.
            remain = (int)StuffObject<StaticData>.Stuff.BaseTable["adNocoinNum"] - today.gladTime;
        }
        else
        {
            // A null adTime means no main-page ad has been watched today, so the full adTurnNum
            // limit is shown.
            remain = today.adTime == null
                ? (int)StuffObject<StaticData>.Stuff.BaseTable["adTurnNum"]
                : today.adTime.remainTimes();
        }
        textTimes.text = remain > 0 ? remain.ToString() : Localization.Get("PI_NO_AD");
        btnWatch.gameObject.SetActive(IsExtra);
    }

    private async void onWatchClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        if (await MainPage.PlayAdAsync())
        {
            await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.GladTime, new Dictionary<string, string>());
            StuffObject<UIEngine>.Stuff.Back();
        }
    }

    private void onCloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
