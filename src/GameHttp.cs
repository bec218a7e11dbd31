/// <summary>
/// Numbers the HTTP request kinds for the login and game servers, and declares shared UI layer,
/// time format, ranking, persistence, pooling and store types. After the first member of each
/// request enum the codes are implicit and count up by one, so Server is 100001, Config is 100002,
/// RoleCreat is 101 and Chip2Ticket is 132.
/// </summary>
public enum LoginHttp
{
    Login = 100000,
    Server,
    Config,

    BindList,
    BindSubmit,
    BindRemove

}

public enum GameHttp
{
    /// <summary>
    /// Inserting or removing a member shifts every later code, so a new request belongs at the end.
    /// </summary>
    PlayerLogin = 100,
    RoleCreat,
    RoleSelect,
    RoleItemGet,
    RoleDailyGet,
    RoleEdit,
    RoleBind,
    RoleRemoveBind,
    BindReward,
    NormalAd,
    GladTime,
    ReduceAdTime,
    UpdateAddress,
    GetAddress,
    ExchangeShopBuy,
    GetSort,
    InviteFriend,
    InviteGetGift,
    ShareFriend,
    BattleEnd,
    BattleOffline,
    GetRoleSimple,
    WorldCruiseShare,
    WorldCruiseSubmit,
    LotterySubmit,
    LotteryAD,
    GuideStep,
    CTData,
    CTSubmit,
    CTCancel,
    CTRecord,
    CTWinnings,
    Chip2Ticket
}

public enum PlatformHttp
{
    Logger,
}

internal enum ServerType
{
    Platform,
    Game
}

public enum UILayer
{
    /// <summary>
    /// Explicit values 0 to 3 give the layers a fixed order from Low to Top.
    /// </summary>
    Low = 0,
    Middle = 1,
    High = 2,
    Top = 3,
}

public enum TimeFormatType
{
    Digital,
    Localized,
}

public enum ResultStatus
{
    Success,
    Fail,
    Cancel
}

public enum VirtaulGridScrollViewOption
{
    None,
    MoveToHead,
    MoveToTail
}

public enum RoutineState
{
    Processing,
    Suspended,
    Idle
}

public enum RankType
{
    Total,
    Weekly,
    Monthly
}

public interface IUpdatable
{
    void Update();
}

public interface IProcess
{
    void Start();
    void Update(float deltaTime);
    void End();
    bool IsFinished();
}

/// <summary>
/// An implementation turns its state into a byte array and rebuilds it from one, so both methods
/// must use the same byte format.
/// </summary>
public interface IPersistable
{
    byte[] Seriliaze();
    void Deserilize(byte[] bytes);
}

public enum DataTreeOperator
{
    Add,
    Sub,
    Set
}

public delegate void objectCallBack(object o);

public interface IPoolObject
{
    void OnInitialize();
    void OnReturn();
}

public enum StoreType
{
    TicketStore,
    GoldStore,
    ChipStore
}
