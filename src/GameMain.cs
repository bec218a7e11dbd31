using System.Collections;
using CouroutineTask;
using UnityEngine;

// 游戏入口：播放器最先创建的对象，按顺序初始化各模块后进入加载页
public class GameMain : MonoBehaviour
{
    public static GameMain Ins { get; private set; }

    private TaskManager taskManager;

    // 已处理过的启动链接房间号，避免每次回到主界面重复进入
    private string handledRoom;

    void Awake()
    {
        Ins = this;
        DontDestroyOnLoad(gameObject);
        taskManager = new TaskManager(this);

        StaticData.Load();
        GameNetwork.Init();
        EntraceManager.EntraceChnaged = OnEntraceChanged;
        EntraceManager.SetAdLastSavedOrDefault();
        GameUI.Init();
    }

    void Start()
    {
        StuffObject<UIEngine>.Stuff.Forward<LoadingPage>();
    }

    private static void OnEntraceChanged(string entrace)
    {
        LoginNetwork.Server = EntraceManager.GetConfigOfCurrentEntrace("platform");
        GameNetwork.PlatformServer = EntraceManager.GetConfigOfCurrentEntrace("logger");
    }

    public void RunTask(CoroutineTask task)
    {
        taskManager.RunTask(task);
    }

    // 启动链接带房间号（...?room=123456）时直接加入好友房间
    public void CheckFriendRoom()
    {
        string room;
        if (!IntentService.Param.TryGetValue("room", out room) || string.IsNullOrEmpty(room) || room == handledRoom)
        {
            return;
        }
        StartCoroutine(JoinFriendRoom(room));
    }

    // 等主界面显示完成后再进入；主界面已不在栈顶（如断线重连页）时不进入
    private IEnumerator JoinFriendRoom(string room)
    {
        yield return null;
        if (!(StuffObject<UIEngine>.Stuff.Top is MainPage))
        {
            yield break;
        }
        handledRoom = room;
        StuffObject<UIEngine>.Stuff.ShowFloating<NetworkBlockFloating>(null);
        StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleCreateRoomPage>("1&" + room, null);
    }
}
