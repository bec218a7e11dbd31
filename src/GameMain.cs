/*
 * Awake keeps this object across scene loads, creates the task runner, loads static data, sets up
 * networking and the entry-change callback, and initialises the UI. Start then opens LoadingPage.
 * CheckFriendRoom reads the launch link once and, when it carries a room, joins that room a frame
 * later.
 */
using System.Collections;
using CouroutineTask;
using UnityEngine;

// 游戏入口：播放器最先创建的对象，按顺序初始化各模块后进入加载页
public class GameMain : MonoBehaviour
{
    public static GameMain Ins { get; private set; }

    private TaskManager taskManager;

    // 启动链接只读一次（读不出的链接不理会）；其中的房间号进入后清掉，避免每次回到主界面重复进入
    private bool launchRead;
    private string launchRoom;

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
        // Keeps the login and platform server addresses in step with the chosen entry, reading the
        // manifest's platform and logger values for it.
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
        if (!launchRead)
        {
            launchRead = true;
            // Any exception while reading the launch parameters is swallowed and leaves launchRoom
            // null, so nothing is joined.
            try { IntentService.Param.TryGetValue("room", out launchRoom); } catch (System.Exception) { }
        }
        if (string.IsNullOrEmpty(launchRoom))
        {
            return;
        }
        StartCoroutine(JoinFriendRoom(launchRoom));
    }

    // 等主界面显示完成后再进入；主界面已不在栈顶（如断线重连页）时不进入
    private IEnumerator JoinFriendRoom(string room)
    {
        // Waiting one frame lets the main page finish showing. If another page is on top by then,
        // the room is kept for a later call.
        yield return null;
        if (!(StuffObject<UIEngine>.Stuff.Top is MainPage))
        {
            yield break;
        }
        launchRoom = null;
        StuffObject<UIEngine>.Stuff.ShowFloating<NetworkBlockFloating>();
        StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleCreateRoomPage>("1&" + room);
    }
}
