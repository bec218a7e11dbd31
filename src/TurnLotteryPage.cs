/*
 * Runs a prize wheel page. A turn asks the server for the winning sector, spins the wheel there
 * over three seconds, then compares the three item counts taken before and after to show what was
 * won. The turning flag stops a second turn until the spin ends or the page is disabled. The
 * remaining count comes from the item named by the lottery table's subItem entry when the item
 * manager returns it, otherwise from the player's level row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TurnLottery
{
    // 转盘抽奖：124 抽奖（返回中奖格子序号），125 分享得次数；奖励由回复的 cache 写入道具
    public class TurnLotteryPage : Page
    {
        public Button btnTurn;
        public Button btnShare;
        public Button btnClose;
        public Transform wheel;
        public Text textTimes;
        public int sectorCount = 8;

        /// <summary>
        /// Set before the server request and cleared at the end of Spin or in OnDisable.
        /// </summary>
        private bool turning;

        void Start()
        {
            btnTurn.onClick.AddListener(onTurnClick);
            btnShare.onClick.AddListener(onShareClick);
            btnClose.onClick.AddListener(onCloseClick);
        }

        public override void OnNavigatedTo()
        {
            textTimes.text = Times().ToString();
        }

        // 转动中出栈时协程随页面停止，回来后可以再转
        void OnDisable()
        {
            turning = false;
        }

        // 剩余次数：与主界面相同，未持有抽奖道具时取等级表中的次数
        private int Times()
        {
            int itemID = StuffObject<StaticData>.Stuff.LotteryTable["subItem"];
            ItemInfo item = StuffObject<GameInfo>.Stuff.itemManager.GetPower(itemID, StuffObject<GameInfo>.Stuff.roleData);
            if (item != null)
            {
                return item.val;
            }
            TicketRow tr = StuffObject<StaticData>.Stuff.TicketTable[itemID];
            LevelRow lr = StuffObject<StaticData>.Stuff.LevelTable[StuffObject<GameInfo>.Stuff.roleData.lv];
            // Reads the LevelRow field named by TicketRow.mv through reflection; with mv "lottery"
            // this returns LevelRow.lottery for the player's level.
            return (int)lr.GetType().GetField(tr.mv).GetValue(lr);
        }

        private async void onTurnClick()
        {
            StuffObject<VideoMgr>.Stuff.PlaySE("click");
            if (turning)
            {
                return;
            }
            if (Times() <= 0)
            {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NO_TIMES"), null);
                return;
            }
            turning = true;
            // Taken before the request, so the reward the reply writes into the items shows up as
            // the difference read after the spin.
            int[] before = Counts();
            int index = await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.LotterySubmit, new Dictionary<string, string>());
            // Three full turns plus the sector's offset: sector 2 of 8 gives 1080 + 2 × 45 = 1170
            // degrees.
            float angle = 360 * 3 + index * 360f / sectorCount;
            StartCoroutine(Spin(angle, before));
        }

        private IEnumerator Spin(float angle, int[] before)
        {
            for (float t = 0; t < 3f; t += Time.deltaTime)
            {
                wheel.eulerAngles = new Vector3(0, 0, -angle * t / 3f);
                yield return null;
            }
            // The loop stops just short of three seconds, so the final angle is set exactly here.
            wheel.eulerAngles = new Vector3(0, 0, -angle);
            turning = false;
            textTimes.text = Times().ToString();
            int[] after = Counts();
            // Only the first count that grew is announced; if only the second count rose, the
            // prompt shows item 11001 + 1 = 11002 with the gain.
            for (int i = 0; i < after.Length; i++)
            {
                if (after[i] > before[i])
                {
                    Util.SinglePromptItem(Localization.Get("PI_LOTTERY_REWARD"), 11001 + i, after[i] - before[i]);
                    break;
                }
            }
        }

        // 金币、筹码、兑换券数量
        private static int[] Counts()
        {
            var items = StuffObject<GameInfo>.Stuff.itemManager;
            return new int[] { items.GetItemCount(11001), items.GetItemCount(11002), items.GetItemCount(11003) };
        }

        private async void onShareClick()
        {
            StuffObject<VideoMgr>.Stuff.PlaySE("click");
            SystemShare.Share(Localization.Get("PI_SHARE_TITLE"), Localization.Get("PI_MAIN_SHARE"), Localization.Get("PI_SHARE_NAME"));
            await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.LotteryAD, new Dictionary<string, string>());
            textTimes.text = Times().ToString();
        }

        private void onCloseClick()
        {
            StuffObject<VideoMgr>.Stuff.PlaySE("close");
            StuffObject<UIEngine>.Stuff.Back();
        }
    }
}
