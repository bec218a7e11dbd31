/*
 * Connects the game to the shared network manager. It registers numbered HTTP commands against
 * game and platform base URLs, and Init plugs game handlers into the manager's hooks for
 * successful replies, suspended requests, extra parameters and input blocking. Init also listens
 * to Unity's log, so logged exceptions become confirm dialogs, and a logout network error sends
 * the player back to login. Setting GameServerUrl or PlatformServer stores the base URL and then
 * registers that server's commands. Static state holds the two base URLs and a flag that keeps
 * only one suspend dialog open.
 */
using System;
using System.Collections.Generic;
using CustomLitJson;
using Stuff.GameFramework.Network;
using UnityEngine;

public class GameNetwork
{
    private const bool LOG = false;

    private static string _gameServer;
    private static string _platformServer;

    // 等待用户对网络连接中断操作时状态为真，此间的重发/退出操作不弹出确认对话框，独立处理
    private static bool waiteUserHandleSuspend = false;

    // 中台API初始化
    private static void RegisterPlatformHttpCommand()
    {
        // The single platform command is registered with isBlock false, while each game command
        // keeps the default of true.
        RegisterCommand(0, ServerType.Platform, "/logger/", false);
    }

    // 游戏服务器API初始化
    private static void RegisterGameHttpCommand()
    {
        // Leading zeros do not make C# integer literals octal, so 000100 is id 100. The ids here
        // run from 100 to 132 and each one appears once, whatever the order of registration.
        RegisterCommand(000100,         ServerType.Game, "/login/");
        RegisterCommand(000101,         ServerType.Game, "/role/create/");
        RegisterCommand(000102,         ServerType.Game, "/role/select/");
        RegisterCommand(000103,         ServerType.Game, "/getter/data/item");
        RegisterCommand(000104,         ServerType.Game, "/getter/data/daily");
        RegisterCommand(000105,         ServerType.Game, "/role/rename/rename");
        RegisterCommand(000106,         ServerType.Game, "/role/bind/");
        RegisterCommand(000107,         ServerType.Game, "/role/bind/remove");
        RegisterCommand(000108,         ServerType.Game, "/active/bind/");
        RegisterCommand(000109,         ServerType.Game, "/ad/normalAd");
        RegisterCommand(000110,         ServerType.Game, "/ad/gladTime");
        RegisterCommand(000111,         ServerType.Game, "/ad/reduceTime");
        RegisterCommand(000112,         ServerType.Game, "/shop/exchangeShop/address");//经济下提交收货地址
        RegisterCommand(000113,         ServerType.Game, "/shop/exchangeShop/getAddress");//获取congif下 我的收货地址
        RegisterCommand(000114,         ServerType.Game, "/shop/exchangeShop/buy");//购买
        RegisterCommand(000115,         ServerType.Game, "/getter/sort/");
        RegisterCommand(000116,         ServerType.Game, "/invite/inviteFriend");
        RegisterCommand(000117,         ServerType.Game, "/invite/getGift");
        RegisterCommand(000118,         ServerType.Game, "/invite/shareFriend");
        RegisterCommand(000119,         ServerType.Game, "/battle/result");
        RegisterCommand(000120,         ServerType.Game, "/battle/offline");//领取离线收益
        RegisterCommand(000121,         ServerType.Game, "/getter/role/simple");
        RegisterCommand(000122,         ServerType.Game, "/active/worldCruise/share");
        RegisterCommand(000123,         ServerType.Game, "/active/worldCruise/submit");
        RegisterCommand(000124,         ServerType.Game, "/active/lottery/submit");
        RegisterCommand(000125,         ServerType.Game, "/active/lottery/share");

        RegisterCommand(000126,         ServerType.Game, "/role/step/");//更新新手引导

        RegisterCommand(000127,         ServerType.Game, "/treasure/data");              //获取寻宝信息
        RegisterCommand(000129,         ServerType.Game, "/treasure/cancel");            //取消下注
        RegisterCommand(000130,         ServerType.Game, "/treasure/record");            //获取下注

        RegisterCommand(000128,         ServerType.Game, "/treasure/submit");            //寻宝下注
        RegisterCommand(000131,         ServerType.Game, "/treasure/winning");           //获取寻宝是否中奖

        RegisterCommand(000132,         ServerType.Game, "/shop/exchangeRupee/");        //兑换蚂蚁森林能量

    }

    public static void Init()
    {
        // ↓↓↓ 收到成功的回复时执行预处理,如设置全局时间,同步用户数据等
        StuffObject<NetworkManager>.Stuff.requestSuccessPredealHandler += OnRequestSuccessPredeal;

        // ↓↓↓ 某个连接操作中断时应提示用户确认操作,这里添加游戏自定义的对这种情景的操作(总是弹出确认对话框)
        StuffObject<NetworkManager>.Stuff.anyRequestSuspendCallback += OnAnyRequestSuspended;

        // ↓↓↓ 加入游戏内应当附加的参数
        StuffObject<NetworkManager>.Stuff.addExtraParamHandler += OnAddExtraParam;

        StuffObject<NetworkManager>.Stuff.blockInputHandler += OnBlockInput;

        // Init should run only once, because each call adds another subscription to every hook
        // here, including this log listener.
        Application.logMessageReceived += OnUnityLog;
    }

    private static void OnUnityLog(string logString, string stackTrace, LogType type)
    {
        // Only exception entries are handled; errors, warnings and plain logs pass through with no
        // dialog.
        if (type == LogType.Exception)
        {
            if (logString.StartsWith("SilentException:"))
            {
                return;
            }

            if (logString.StartsWith("NetworkException:"))
            {
                // The error code is the text between the first and second colon: for
                // "NetworkException: logout" the parts are "NetworkException" and " logout", and
                // Trim gives "logout".
                string[] coms = logString.Split(':');
                string errorCode = coms[1].Trim();
                // The trimmed code doubles as the localization key for the dialog text.
                string showMsg = Localization.Get(errorCode);
                if (StuffObject<GameStatus>.Stuff.developer)
                {
                    showMsg += "\n" + logString;
                }
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "Exception", showMsg, result =>
                {
                    // Only the logout code, once confirmed, drops every suspended request and
                    // returns to the login page with data cleared; any other code just closes the
                    // dialog.
                    if (errorCode == "logout")
                    {
                        StuffObject<NetworkManager>.Stuff.DisposeAllSuspendedReqeust();
                        GameService.GotoLoginPageAndCleanData();
                    }
                });
                return;
            }

            Util.Dialog(DialogStyle.DS_ConfirmOnly, "Exception", logString, msg =>
            {
            });
        }
    }

    /// <summary>
    /// 设置游戏服务器URL,同时完成"Context_gameServerUrl_CommandType_RetDataType_RetCodeType"链的构建
    /// </summary>
    public static string GameServerUrl
    {
        set
        {
            // The URL is stored before registration because RegisterCommand reads _gameServer and
            // throws while it is null. Assigning null therefore throws, and assigning a new value
            // registers every game command again with the new base.
            _gameServer = value;
            UnityEngine.Debug.Log("[GameNetwork] Game server has been set to: " + value);
            RegisterGameHttpCommand();
        }
    }

    public static string PlatformServer
    {
        set
        {
            _platformServer = value;
            UnityEngine.Debug.Log("[GameNetwork] Platform server has been set to: " + value);
            RegisterPlatformHttpCommand();
        }
    }

    private static void RegisterCommand(int id, ServerType serverType, string urlPostFix, bool block = true)
    {
        // The base and the postfix are joined by plain concatenation, so a base that ends in a
        // slash gives a double slash before the postfix.
        string url = ServerTypeToURL(serverType) + urlPostFix;
        var info = new NetworkCommandInfo() {url = url, isBlock = block};
        StuffObject<NetworkManager>.Stuff.RegisterCommand(id, info);
    }

    private static string ServerTypeToURL(ServerType type)
    {
        // Each server type maps to its stored base URL; an unset base or an unknown type throws
        // instead of building a partial URL.
        switch (type)
        {
            case ServerType.Platform:
                if (_platformServer == null)
                {
                    throw new Exception("[GameNetwork] platformServerUrl not set yet, use GameHttp.platformServerUrl to set");
                }
                return _platformServer;
            case ServerType.Game:
                if (_gameServer == null)
                {
                    throw new Exception("[GameNetwork] gameServerUrl not set yet, set GameHttp.gameServerUrl after user select game server");
                }
                return _gameServer;
            default:
                throw new Exception("Unknown serverType: " + type);
        }
    }

    /// <summary>
    /// 成功处理后,所有请求的预处理(都需使用的数据)
    /// </summary>
    /// <param name="result"></param>
    private static void OnRequestSuccessPredeal(NetworkResult result)
    {
        // 设置服务器时间
        Single<ServerTime>.Instance.ProtocolInit(result.msgWithRetTypeIsJsonData.time);

        // The same reply message feeds both the clock sync above and the cache update below, so
        // every successful reply refreshes the cached game data.
        NetMsg<JsonData> sourceMsg = result.msgWithRetTypeIsJsonData;

        // 映射缓存数据
        StuffObject<GameInfo>.Stuff.UpdateData(sourceMsg.cache);
    }

    private static void OnUnexpectedLogicFail(NetworkResult result)
    {
        // Shows the reply's err text followed by its JSON ret in a confirm-only dialog.
        string err = result.msgWithRetTypeIsJsonData.err;
        JsonData ret = result.msgWithRetTypeIsJsonData.ret;
        Util.Dialog(DialogStyle.DS_ConfirmOnly, "Exception", $"{err}: {ret}", msg =>
        {
        });
    }

    private static void OnAnyRequestSuspended()
    {
        // 等待用户响应期间直接以确认/退出状态处理
        if (waiteUserHandleSuspend)
        {
            return;
        }
        // The flag is raised before the dialog opens, so any further suspends reported while it is
        // up return early instead of stacking dialogs; only the dialog callback clears it.
        waiteUserHandleSuspend = true;

        Util.Dialog(DialogStyle.DS_ConfirmCancel, "", Localization.Get("PI_NET_WAIT"), (result) =>
        {
            // "ok" reposts every suspended request; any other answer disposes of them all and
            // sends the player to the login page with data cleared.
            if (result == "ok")
            {
                StuffObject<NetworkManager>.Stuff.RepostAllSuspendedRequest();
            }
            else
            {
                StuffObject<NetworkManager>.Stuff.DisposeAllSuspendedReqeust();
                GameService.GotoLoginPageAndCleanData();
            }
            waiteUserHandleSuspend = false;
        });
    }

    /// <summary>
    /// 附加额外的URL参数（指用户游戏服务器的coocie）
    /// </summary>
    /// <param name="arg"></param>
    private static void OnAddExtraParam(Dictionary<string, string> arg)
    {
        // With no server info set, nothing is added; otherwise the cookie becomes one parameter,
        // replacing any entry that already has the same key.
        var userServer = StuffObject<GameInfo>.Stuff.userGameServerInfo;
        if (userServer != null)
        {
            string key = userServer.cookie.key;
            string value = userServer.cookie.val;
            arg[key] = value;
        }
    }

    private static void OnBlockInput(bool block)
    {
        // Shows the network blocking floating UI while the manager blocks input, and hides it once
        // input is released.
        if (block)
        {
            StuffObject<UIEngine>.Stuff.ShowFloating<NetworkBlockFloating>();
        }
        else
        {
            StuffObject<UIEngine>.Stuff.HideFlaoting<NetworkBlockFloating>();
        }
    }
}
