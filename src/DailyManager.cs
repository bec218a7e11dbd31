// 每日数据
public class DailyManager
{
    public DailyData Today = new DailyData();
}

// 今日计数
public class DailyData
{
    public int login;
    public int battle;
    public int offlineBattle;   // 已领取离线对战奖励次数
    public int gladTime;        // 输局后看广告领金币次数
    public int wcShare;         // 环游分享次数
    public int wcAd;            // 环游看广告次数
    public int wcUse;           // 环游已掷骰次数
    public AdTimeInfo adTime;   // 主界面广告，未看过时为 null
}

public class AdTimeInfo
{
    public int num;     // 今日已看次数
    public int max;     // 今日上限

    public int remainTimes()
    {
        return max - num;
    }
}
