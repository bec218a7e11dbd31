/*
 * Runs a four-seat dice-and-plane board game session, either locally against a computer player
 * through BattleLogic or online over Socket.IO. Online play has two socket phases. ConnectRoom
 * (matchmaking) or RoomConnect (friend room) first reaches the queue server; BattleJoinSuccess
 * then calls EnterBattleServer, which reconnects to the battle server and registers the in-game
 * handlers. Player actions are emitted as "message" events keyed by _mt. The response handlers
 * update shared turn state (currentPlayer, currentExcuteType, IsLockSocket, offlineList and the
 * finished and escaped lists) and then pass parsed messages to the UI through the public
 * delegates. Local play sends the same requests into BattleLogic, whose callbacks are wired to
 * these same response handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomLitJson;
using DG.Tweening;
using SocketIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleManager : Singleton<BattleManager>
{
    /// <summary>
    /// Maps a user's index in the site-sorted list to a playerList slot when the local player sits
    /// at site 1; the next three arrays do the same for sites 2 to 4. In each array the local
    /// player's own index maps to 0, the slot it is placed in directly. Example for site 2: sorted
    /// users at sites 1, 2, 3 and 4 map to slots 3, 0, 1 and 2.
    /// </summary>
    public int[] site1List = new int[] { 0, 1, 2, 3 };
    public int[] site2List = new int[] { 3, 0, 1, 2 };
    public int[] site3List = new int[] { 2, 3, 0, 1 };
    public int[] site4List = new int[] { 1, 2, 3, 0 };

    /// <summary>
    /// Server site number, as a string, to uid. BattleOnline fills it, and a later online event for
    /// the same site overwrites the entry.
    /// </summary>
    public Dictionary<string, string> siteDic = new Dictionary<string, string>();

    /// <summary>
    /// Colour values picked by position. Index 0 always goes to the local player and index 2 to a
    /// lone opponent. With more than two players, an opponent takes the colour at its join index or
    /// rotated slot, so four entries are needed.
    /// </summary>
    public List<int> colorList = new List<int>();

    /// <summary>
    /// Four on-screen slots, where slot 0 is the local player. Null slots are empty seats, and
    /// GetPlayer, CanvasPos and CheckGameEnd skip them.
    /// </summary>
    public PlayerInfo[] playerList = new PlayerInfo[4];
    public PlayerInfo selfPlayer;
    public Dictionary<string, PlayerInfo> joinUserInfoDic = new Dictionary<string, PlayerInfo>();
    /// <summary>
    /// Uid of the player whose turn it is. BattleStart, RoundOverResponse and RefreshBattleInfo set
    /// it, and RoundOverRequest compares it with the local role id to decide who sends round-over.
    /// </summary>
    public string currentPlayer;
    /// <summary>
    /// Dice value from the last roll response; -1 after Clear.
    /// </summary>
    public int currentPoint;
    /// <summary>
    /// UI callbacks. Every invocation site checks for null, so leaving one unset simply drops that
    /// notification.
    /// </summary>
    public Action delegateStartGame;
    public Action delegateReconnectGame;
    public Action<PlayerInfo> delegateOnlinePlayer;
    public Action<OffLineMsg> delegateOffLine;
    public Action<RollMsg> delegateRollResponse;
    public Action<MoveMsg> delegateMoveResponse;
    public Action<MoveMsg> delegateOutHomeResponse;
    public Action<BattleRoundOver> delegateRoundOver;
    public Action<string> delegateBattleEscape;
    public Action<FaceMsg> delegateBroadcastFace;//表情广播

    public Action<LeaveMsg> delegateLeaveRoomReady;
    public Action<string> delegateCreateJoinRoom;
    public Action<string, int> delegatePlaneEnd;
    public Action delegateBattleError;

    /// <summary>
    /// A non-empty value makes IsRoomBattle true. RoomBattleJoin overwrites it with the id the
    /// server returns, and Clear resets it to empty.
    /// </summary>
    public string friendRoomID = "";

    /// <summary>
    /// Key into BattleTypesTable for matchmaking battles. A negative value together with an empty
    /// friendRoomID selects local play, and Clear sets it to -1.
    /// </summary>
    public int roomID;
    /// <summary>
    /// Local player's server seat. RefreshBattleInfo sets it online and CreateLocalRoom sets 1
    /// locally; every request sends it as "id", and it is -1 until known.
    /// </summary>
    int site = -1;
    /// <summary>
    /// ROLL means the next legal action is a dice roll; MOVE means a roll was answered and a plane
    /// must be moved or brought out. Online move and out-home requests are ignored during ROLL, and
    /// roll requests are ignored during MOVE.
    /// </summary>
    ExcuteType currentExcuteType = ExcuteType.ROLL;
    /// <summary>
    /// Uids reported offline and not yet back online. RoundOverRequest and the polling check use it
    /// to decide whether this client ends a round on a player's behalf. A uid is added at most
    /// once.
    /// </summary>
    List<string> offlineList = new List<string>();
    /// <summary>
    /// Roll requests are refused while either animation flag is true, and Clear resets both.
    /// </summary>
    public bool IsPlayPieceAnim = false;//正在播放棋子动效
    public bool IsRollAniming = false;//正在播放骰子动效
    public string BattleID;

    /// <summary>
    /// Latest snapshot stored by RefreshBattleInfo and exposed through reconnectMsg. It is nulled
    /// whenever a new connection starts and by Clear.
    /// </summary>
    private BattleReconnectMsg battleReconnectMsg;
    /// <summary>
    /// Set when a roll, move or online out-home request is sent. It is released by the roll, move,
    /// out-home or round-over response, or by Clear, so only one such request is pending at a time;
    /// further requests are dropped until then.
    /// </summary>
    private bool IsLockSocket;
    /// <summary>
    /// Chooses between the reconnect and start notifications in RefreshBattleInfo and gates the
    /// resync on resume. New connections, CreateLocalRoom and Clear set it to false.
    /// </summary>
    public bool IsEnterGame;
    public bool isAutoBattle;

    /// <summary>
    /// Uids that finished normally. gameEspecPlayerList holds uids that escaped or ended without
    /// all four planes home. CheckGameEnd counts both lists.
    /// </summary>
    public List<string> gameEndPlayerList = new List<string>();
    public List<string> gameEspecPlayerList = new List<string>();

    /// <summary>
    /// Linear scan of the four slots. Returns null for an unknown uid; empty slots are skipped.
    /// </summary>
    public PlayerInfo GetPlayer(string uid)
    {
        for (int i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] != null)
            {
                if (playerList[i].uid == uid)
                {
                    return playerList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取玩家座位 1=下  2=右 3=上 4=左
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public int CanvasPos(string uid)
    {
        // Returns the slot index plus one, or -1 when the uid has no slot.
        for (int i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] != null)
            {
                if (playerList[i].uid == uid)
                {
                    return i + 1;
                }
            }
        }
        return -1;
    }

    public bool IsLocalBattle
    {
        get
        {
            // Clear sets roomID to -1 and friendRoomID to empty, so a cleared manager reports
            // local play until one of them is set again.
            return roomID < 0 && !IsRoomBattle;
        }
    }

    public bool IsRoomBattle
    {
        get
        {
            return !string.IsNullOrEmpty(friendRoomID);
        }
    }

    public BattleReconnectMsg reconnectMsg
    {
        get
        {
            return battleReconnectMsg;
        }
    }

    /// <summary>
    /// On resume during a game this emits readyBattle. Incoming readyBattle events go to
    /// ReadyBattleEnter, which rebuilds player state.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("Game pause");
        }
        else
        {
            Debug.Log("Game resume");
            if(IsEnterGame){
                SendReadyBattle();
            }
        }
    }

    /// <summary>
    /// 单机战斗
    /// </summary>
    public void CreateLocalRoom()
    {
        IsEnterGame = false;
        // The local player takes slot 0 and the computer takes slot 2, the opposite seat. Slots 1
        // and 3 are not touched here.
        playerList[0] = selfPlayer;

        PlayerInfo robot = new PlayerInfo();
        robot.name = "Computer";
        robot.uid = "computer";
        robot.Color = colorList[2];
        // Integer Random.Range excludes its upper bound, so the icon is 1 to 11.
        robot.icon = UnityEngine.Random.Range(1, 12).ToString();
        robot.coin = 0;
        robot.hp = 5;
        // Picks a random alliance row. The table must have at least one row, because an empty
        // table still yields index 0.
        int newUnionIndex = UnityEngine.Random.Range(0, StuffObject<StaticData>.Stuff.AllianceTable.RowList.Count);
        robot.union = StuffObject<StaticData>.Stuff.AllianceTable.RowList[newUnionIndex].id;
        playerList[2] = robot;

        Singleton<BattleLogic>.ins.InitLogic();

        // BattleLogic results are routed into the same handlers the socket uses, so local and
        // online play share one response path. This is how a local move or roll also releases
        // IsLockSocket.
        Singleton<BattleLogic>.ins.delegateOffLine = BattleOffline;
        Singleton<BattleLogic>.ins.delegateRollDice = PlayerRollDiceResponse;
        Singleton<BattleLogic>.ins.delegateMove = BattleMoveResponse;
        Singleton<BattleLogic>.ins.delegateOutHome = BattleOutHomeResponse;
        Singleton<BattleLogic>.ins.delegateRoundOver = RoundOverResponse;
        Singleton<BattleLogic>.ins.delegateGameEnd = PlaneEnd;

        currentExcuteType = ExcuteType.ROLL;
        currentPlayer = selfPlayer.uid;
        // Local play always seats the player at site 1. PlayerRollDiceRequest compares this value
        // with BattleLogic.currentSite.
        site = 1;
        gameEndPlayerList.Clear();
        gameEspecPlayerList.Clear();

        // The coroutine announces the opponent and then starts the game, one second apart.
        StartCoroutine(waitLocalRoom());
    }

    IEnumerator waitLocalRoom()
    {
        // The UI receives the robot one second after creation and the start one second after that.
        yield return new WaitForSeconds(1);
        if (delegateOnlinePlayer != null)
        {
            delegateOnlinePlayer(playerList[2]);
        }
        yield return new WaitForSeconds(1);
        if (delegateStartGame != null)
        {
            delegateStartGame();
        }
    }
    /// <summary>
    /// 连接
    /// </summary>
    public void ConnectRoom()
    {
        // Resets join state and opens the matchmaking socket. The token query value is the server
        // id, role id and cookie value joined with '|'. A ready event triggers BattleReady, and a
        // success event triggers BattleJoinSuccess.
        IsEnterGame = false;
        battleReconnectMsg = null;
        playerList = new PlayerInfo[4];
        joinUserInfoDic.Clear();
        string tempWsUrl = "ws://{0}:{1}/socket.io/?EIO=4&transport=websocket&token={2}";
        QueueServerInfo queueInfo = StuffObject<GameInfo>.Stuff.userGameServerInfo.queue;
        string url = queueInfo.url;
        int port = queueInfo.port;
        int serverId = StuffObject<GameInfo>.Stuff.loginedGameServerInfo._id; string uid = StuffObject<GameInfo>.Stuff.roleData._id; string token = StuffObject<GameInfo>.Stuff.userGameServerInfo.cookie.val;
        string wsToken = serverId + "|" + uid + "|" + token;
        tempWsUrl = string.Format(tempWsUrl, url, port, wsToken);

        StuffObject<WebSocketManager>.Stuff.Connect(tempWsUrl);
        StuffObject<WebSocketManager>.Stuff.On("open", ScoketOpen);
        StuffObject<WebSocketManager>.Stuff.On("close", SocketClose);
        StuffObject<WebSocketManager>.Stuff.On("ready", BattleReady);
        StuffObject<WebSocketManager>.Stuff.On("join", BattleJoin);
        StuffObject<WebSocketManager>.Stuff.On("success", BattleJoinSuccess);

        StuffObject<WebSocketManager>.Stuff.On("error", SocketError);

        // Lists left over from an earlier match would otherwise affect CheckGameEnd and round-over
        // decisions.
        offlineList.Clear();
        gameEndPlayerList.Clear();
        gameEspecPlayerList.Clear();
    }

    public void RoomConnect(string _friendRoomID)
    {
        // Friend-room connection: an errmsg dialog ends in DelegateRoomError, which leaves the
        // room and returns to BattleRoomPage.
        delegateBattleError = DelegateRoomError;
        friendRoomID = _friendRoomID;
        IsEnterGame = false;
        battleReconnectMsg = null;
        playerList = new PlayerInfo[4];
        joinUserInfoDic.Clear();
        string tempWsUrl = "ws://{0}:{1}/socket.io/?EIO=4&transport=websocket&token={2}";
        QueueServerInfo queueInfo = StuffObject<GameInfo>.Stuff.userGameServerInfo.queue;
        string url = queueInfo.url;
        int port = queueInfo.port;

        int serverId = StuffObject<GameInfo>.Stuff.loginedGameServerInfo._id; string uid = StuffObject<GameInfo>.Stuff.roleData._id; string token = StuffObject<GameInfo>.Stuff.userGameServerInfo.cookie.val;
        string wsToken = serverId + "|" + uid + "|" + token;
        tempWsUrl = string.Format(tempWsUrl, url, port, wsToken);

        StuffObject<WebSocketManager>.Stuff.Connect(tempWsUrl);
        StuffObject<WebSocketManager>.Stuff.On("open", ScoketOpen);
        StuffObject<WebSocketManager>.Stuff.On("error", SocketError);
        StuffObject<WebSocketManager>.Stuff.On("errmsg", BattleErrMsg);
        StuffObject<WebSocketManager>.Stuff.On("close", SocketClose);
        // In a friend room, a ready event joins or creates a room, and room, leave, online and
        // offline events drive the room UI instead of the matchmaking handlers.
        StuffObject<WebSocketManager>.Stuff.On("ready", RoomBattleReady);
        StuffObject<WebSocketManager>.Stuff.On("join", RoomBattleJoin);
        StuffObject<WebSocketManager>.Stuff.On("success", BattleJoinSuccess);
        StuffObject<WebSocketManager>.Stuff.On("room", BattleRoomInfoSuccess);
        StuffObject<WebSocketManager>.Stuff.On("leave", LeaveRoomResponse);

        StuffObject<WebSocketManager>.Stuff.On("online", RoomOnline);
        StuffObject<WebSocketManager>.Stuff.On("offline", RoomOffline);

        offlineList.Clear();
        gameEndPlayerList.Clear();
        gameEspecPlayerList.Clear();
    }

    /// <summary>
    /// True when this client may end the current turn for someone else: the current player is in
    /// offlineList or is a seated robot. A robot that is not in playerList is not found by
    /// GetPlayer and gives false.
    /// </summary>
    public bool IsAutoSendRoundRequest()
    {
        if (offlineList.Contains(currentPlayer) == true)
        {
            return true;
        }
        PlayerInfo playerInfo = GetPlayer(currentPlayer);
        if (playerInfo != null && playerInfo.isRobot == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Error path for friend rooms: hides the blocking overlay, sends leave, resets state and
    /// navigates back to the room page, in that order.
    /// </summary>
    private void DelegateRoomError()
    {
        StuffObject<UIEngine>.Stuff.HideFlaoting<NetworkBlockFloating>();
        LeaveRoomRequest();
        Clear();
        StuffObject<UIEngine>.Stuff.ForwardOrBackTo<BattleRoomPage>();
    }

    #region socket event response
    public void ScoketOpen(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
    }

    public void SocketError(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
    }

    public void SocketClose(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
    }

    public void BattleErrMsg(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleErrMsg received: " + e.name + " " + e.data);
        // The localized text key is "BATTLE_ERROR_" plus the server code; for example, code 3
        // reads BATTLE_ERROR_3. delegateBattleError runs only when the dialog callback fires.
        ErrMsg errMsg = CustomLitJson.JsonMapperHelper.ToObject<ErrMsg>(e.data.ToString());
        Util.Dialog(DialogStyle.DS_ConfirmOnly, Localization.Get("PI_NOTICE"), Localization.Get("BATTLE_ERROR_" + errMsg.code),
        (str) =>
        {
            if (delegateBattleError != null)
            {
                delegateBattleError();
            }
        });
        StuffObject<UIEngine>.Stuff.HideFlaoting<NetworkBlockFloating>();
    }

    public void BattleReady(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleReady received: " + e.name + " " + e.data);
        Debug.Log("Join id " + roomID);
        // Matchmaking asks to join the queue for the battle type stored in roomID.
        StuffObject<WebSocketManager>.Stuff.Emit("join", roomID);
    }

    public void RoomBattleReady(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] RoomBattleReady received: " + e.name + " " + e.data);
        // Joins an existing friend room when an id is known, otherwise asks for a new one. The
        // resulting id arrives in RoomBattleJoin.
        if (!string.IsNullOrEmpty(friendRoomID))
        {
            StuffObject<WebSocketManager>.Stuff.Emit("room_join", JSONObject.StringObject(friendRoomID));
        }
        else
        {
            StuffObject<WebSocketManager>.Stuff.Emit("room_create");
        }
    }

    public void RoomBattleJoin(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] RoomBattleJoin received: " + e.name + " " + e.data);
        RoomCreateJoinMsg roomCreateJoinMsg = CustomLitJson.JsonMapperHelper.ToObject<RoomCreateJoinMsg>(e.data.ToString());
        // The UI is notified before friendRoomID is updated, so a callback that reads friendRoomID
        // still sees the previous value.
        if (delegateCreateJoinRoom != null)
        {
            delegateCreateJoinRoom(roomCreateJoinMsg.id);
        }
        friendRoomID = roomCreateJoinMsg.id;
    }
    public void RoomOnline(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] RoomOnline received: " + e.name + " " + e.data);
        // In a friend room each player coming online is parsed and passed straight to the UI.
        PlayerInfo playerInfo = CustomLitJson.JsonMapperHelper.ToObject<PlayerInfo>(e.data.ToString());
        if (delegateOnlinePlayer != null)
        {
            delegateOnlinePlayer(playerInfo);
        }
    }
    public void RoomOffline(SocketIOEvent e)
    {
        // Room offline events are only logged; offlineList is not changed here.
        Debug.Log("[SocketIO] RoomOffline received: " + e.name + " " + e.data);
    }
    public void LeaveRoomRequest()
    {
        // LeaveRoomResponse receives the server's leave event and forwards it to the UI.
        StuffObject<WebSocketManager>.Stuff.Emit("leave");
    }
    public void LeaveRoomResponse(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] LeaveRoomResponse received: " + e.name + " " + e.data);
        LeaveMsg leaveMsg = CustomLitJson.JsonMapperHelper.ToObject<LeaveMsg>(e.data.ToString());
        if (delegateLeaveRoomReady != null)
        {
            delegateLeaveRoomReady(leaveMsg);
        }
    }
    public void BattleRoomInfoSuccess(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleRoomInfoSuccess received: " + e.name + " " + e.data);
        RoomInfoMsg roomInfoMsg = CustomLitJson.JsonMapperHelper.ToObject<RoomInfoMsg>(e.data.ToString());

        // Announces every room member except the local player. The local player is matched by
        // selfPlayer.uid, which must already be set.
        for (int i = 0; i < roomInfoMsg.player.Count; i++)
        {
            if (roomInfoMsg.player[i].uid != selfPlayer.uid)
            {
                if (delegateOnlinePlayer != null)
                {
                    delegateOnlinePlayer(roomInfoMsg.player[i]);
                }
            }
        }
    }

    public void BattleRoomStartRequest()
    {
        // Asks the room server to start the game for this friend room.
        StuffObject<WebSocketManager>.Stuff.Emit("room_start");
    }

    public void BattleJoin(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleJoin received: " + e.name + " " + e.data);
    }

    public void BattleJoinSuccess(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleJoinSuccess received: " + "name:" + e.name + " data:" + e.data);
        // Builds joinUserInfoDic from the matched players, then switches to the battle server and
        // saves resume data in PlayerPrefs under keys prefixed with the role id.
        BattleJoinSuccessMsg battleJoinSuccessMsg = CustomLitJson.JsonMapperHelper.ToObject<BattleJoinSuccessMsg>(e.data.ToString());
        for (int i = 0; i < battleJoinSuccessMsg.player.Count; i++)
        {
            if (battleJoinSuccessMsg.player[i].uid == StuffObject<GameInfo>.Stuff.roleData._id)
            {
                selfPlayer.uid = StuffObject<GameInfo>.Stuff.roleData._id;
                selfPlayer.name = StuffObject<GameInfo>.Stuff.roleData.name;
                selfPlayer.Color = colorList[0];
                selfPlayer.union = StuffObject<GameInfo>.Stuff.roleData.union;
                selfPlayer.icon = StuffObject<GameInfo>.Stuff.roleData.Icon;
                if (!IsRoomBattle)
                {
                    // In matchmaking, a battle type whose sub item id is 11001 has sub.num
                    // deducted from the shown coin; for example, 500 coins and a cost of 100 show
                    // 400.
                    BattleTypesRow battleTypesRow = StuffObject<StaticData>.Stuff.BattleTypesTable[roomID];
                    if (battleTypesRow.sub.id == 11001)
                    {
                        selfPlayer.coin = StuffObject<GameInfo>.Stuff.itemManager.Coin - battleTypesRow.sub.num;
                    }
                }
                // Dictionary.Add throws on a repeated uid, and only ConnectRoom and RoomConnect
                // empty this dictionary.
                joinUserInfoDic.Add(selfPlayer.uid, selfPlayer);
            }
            else
            {
                PlayerInfo robot = new PlayerInfo();
                // A five-character uid starting with 'z' is treated as a robot, with characters
                // 1-2 and 3-4 parsed as indexes into AutoNameFirstTable. For "z0312" the indexes
                // are 3 and 12, so the icon is 3 % 10 + 1 = 4 and the union is 12 % 10 + 1 = 3.
                // Non-digit characters make int.Parse throw.
                if (battleJoinSuccessMsg.player[i].uid.Substring(0, 1) == "z" && battleJoinSuccessMsg.player[i].uid.Length == 5)
                {
                    robot.uid = battleJoinSuccessMsg.player[i].uid;
                    int nameIndex1 = int.Parse(battleJoinSuccessMsg.player[i].uid.Substring(1, 2));
                    int nameIndex2 = int.Parse(battleJoinSuccessMsg.player[i].uid.Substring(3, 2));
                    robot.name = StuffObject<StaticData>.Stuff.AutoNameFirstTable[nameIndex1].fName;
                    robot.name += " " + StuffObject<StaticData>.Stuff.AutoNameFirstTable[nameIndex2].fName;                    
                    robot.icon = (nameIndex1 % 10 + 1).ToString();
                    robot.union = nameIndex2 % 10 + 1;
                    robot.coin = 0;
                    robot.isRobot = true;
                }
                else
                {
                    robot.uid = battleJoinSuccessMsg.player[i].uid;
                    robot.name = battleJoinSuccessMsg.player[i].name;
                    robot.icon = battleJoinSuccessMsg.player[i].icon;
                    robot.coin = battleJoinSuccessMsg.player[i].coin;
                    robot.union = battleJoinSuccessMsg.player[i].union;
                }
                
                robot.hp = 5;
                // With more than two players the colour follows the position in the join list.
                // With two players the opponent takes colour 2, as in local play.
                if (battleJoinSuccessMsg.player.Count > 2)
                {
                    robot.Color = colorList[i];
                }
                else
                {
                    robot.Color = colorList[2];
                }
                joinUserInfoDic.Add(robot.uid, robot);
                // Only robots are announced here. In matchmaking, BattleOnline announces human
                // opponents from joinUserInfoDic when their online event arrives.
                if (robot.isRobot)
                {
                    if (delegateOnlinePlayer != null)
                    {
                        delegateOnlinePlayer(robot);
                    }
                }
            }
        }
        BattleID= battleJoinSuccessMsg.id;
        string battleURL = "ws://{0}:{1}/socket.io/s?EIO=4&transport=websocket&bid={2}&uid={3}";
        battleURL = string.Format(battleURL, battleJoinSuccessMsg.url, battleJoinSuccessMsg.port, BattleID, StuffObject<GameInfo>.Stuff.roleData._id);

        // The socket is switched before saving. The saved keys hold the battle URL, colour, battle
        // id and room flag, plus roomID for matchmaking or the friend room id for rooms, and Clear
        // deletes them all.
        EnterBattleServer(battleURL);
        if (!IsRoomBattle)
        {
            PlayerPrefs.SetString(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleURL", battleURL);
            PlayerPrefs.SetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleColor", colorList[0]);
            PlayerPrefs.SetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleModel", roomID);
            PlayerPrefs.SetString(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleID", BattleID);
            PlayerPrefs.SetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_IsRoom", 0);
        }
        else
        {
            PlayerPrefs.SetString(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleURL", battleURL);
            PlayerPrefs.SetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleColor", colorList[0]);
            PlayerPrefs.SetString(StuffObject<GameInfo>.Stuff.roleData._id + "_FriendRoom", friendRoomID);
            PlayerPrefs.SetString(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleID", BattleID);
            PlayerPrefs.SetInt(StuffObject<GameInfo>.Stuff.roleData._id + "_IsRoom", 1);
        }
    }

    public void EnterBattleServer(string url)
    {
        // Tells the queue server to destroy the session and closes that socket, then connects to
        // the battle server and registers every in-game handler. A debug roll shares
        // PlayerRollDiceResponse with a normal roll.
        battleReconnectMsg = null;
        offlineList.Clear();
        StuffObject<WebSocketManager>.Stuff.Emit("destroy");
        StuffObject<WebSocketManager>.Stuff.Close();
        StuffObject<WebSocketManager>.Stuff.Connect(url);
        StuffObject<WebSocketManager>.Stuff.On("open", ScoketOpen);
        StuffObject<WebSocketManager>.Stuff.On("error", SocketError);
        StuffObject<WebSocketManager>.Stuff.On("close", SocketClose);

        StuffObject<WebSocketManager>.Stuff.On("online", BattleOnline);
        StuffObject<WebSocketManager>.Stuff.On("offline", BattleOffline);
        StuffObject<WebSocketManager>.Stuff.On("noAction", BattleOnAction);

        StuffObject<WebSocketManager>.Stuff.On("start", BattleStart);
        StuffObject<WebSocketManager>.Stuff.On("roll_dice", PlayerRollDiceResponse);
        StuffObject<WebSocketManager>.Stuff.On("out_home", BattleOutHomeResponse);
        StuffObject<WebSocketManager>.Stuff.On("move", BattleMoveResponse);
        StuffObject<WebSocketManager>.Stuff.On("self_way", BattleSelfway);
        StuffObject<WebSocketManager>.Stuff.On("end", BattleEnd);
        StuffObject<WebSocketManager>.Stuff.On("roundOver", RoundOverResponse);
        StuffObject<WebSocketManager>.Stuff.On("roll_dice_debug", PlayerRollDiceResponse);//测试摇骰子
        StuffObject<WebSocketManager>.Stuff.On("plane_end", PlaneEnd);
        StuffObject<WebSocketManager>.Stuff.On("someone_escape", EnemyEscape);
        StuffObject<WebSocketManager>.Stuff.On("reconnection", reconnection);

        StuffObject<WebSocketManager>.Stuff.On("face", FaceResponse);
        StuffObject<WebSocketManager>.Stuff.On("battleConnect", ConnectEnter);
        StuffObject<WebSocketManager>.Stuff.On("readyBattle", ReadyBattleEnter);

        StuffObject<WebSocketManager>.Stuff.On("roomEmpty", roomEmpty);
    }

    private void BattleStart(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleStart received: " + e.name + " " + e.data);
        // Resets the turn to a roll by the player named in the start message and empties the
        // finished and escaped lists before the UI starts.
        currentExcuteType = ExcuteType.ROLL;
        StartMsg startMsg = CustomLitJson.JsonMapperHelper.ToObject<StartMsg>(e.data.ToString());
        currentPlayer = startMsg.uid;
        gameEndPlayerList.Clear();
        gameEspecPlayerList.Clear();
        if (delegateStartGame != null)
        {
            delegateStartGame();
        }

        StuffObject<UIEngine>.Stuff.HideFlaoting<NetworkBlockFloating>();
    }

    public void BattleOnline(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleOnline received: " + e.name + " " + e.data);
        // Null payloads are ignored before parsing.
        if (e.data == null) { return; }

        OnlineMsg onlineMsg = CustomLitJson.JsonMapperHelper.ToObject<OnlineMsg>(e.data.ToString());
        siteDic[onlineMsg.site.ToString()] = onlineMsg.uid;
        // Only matchmaking opponents already known from the join step are announced. A returning
        // player is removed from offlineList so this client stops ending rounds for them.
        if (!IsRoomBattle && onlineMsg.uid != selfPlayer.uid && joinUserInfoDic.ContainsKey(onlineMsg.uid))
        {
            if (delegateOnlinePlayer != null)
            {
                delegateOnlinePlayer(joinUserInfoDic[onlineMsg.uid]);
            }
        }

        if (offlineList.Contains(onlineMsg.uid))
        {
            offlineList.Remove(onlineMsg.uid);
        }
    }
    public void BattleOffline(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleOffline received: " + e.name + " - " + e.data);
        // The UI is told first, then the uid is recorded once for round-over takeover.
        OffLineMsg offLineMsg = CustomLitJson.JsonMapperHelper.ToObject<OffLineMsg>(e.data.ToString());
        if (delegateOffLine != null)
        {
            delegateOffLine(offLineMsg);
        }
        if (!offlineList.Contains(offLineMsg.uid))
        {
            offlineList.Add(offLineMsg.uid);
        }
    }
    /// <summary>
    /// A noAction event reaches the UI through the offline delegate but, unlike BattleOffline, does
    /// not add the player to offlineList.
    /// </summary>
    public void BattleOnAction(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleOnAction received: " + e.name + " - " + e.data);
        OffLineMsg offLineMsg = CustomLitJson.JsonMapperHelper.ToObject<OffLineMsg>(e.data.ToString());
        if (delegateOffLine != null)
        {
            delegateOffLine(offLineMsg);
        }
    }

    public void BattleOutHomeRequest(int index)
    {
        // Local play hands the move to BattleLogic with seat 1 and skips the phase and lock
        // checks. Online, the plane index n is sent as "plane" + n; for example, 2 becomes plane2.
        if (IsLocalBattle)
        {
            Singleton<BattleLogic>.ins.OutHomeLogic(1, index);
            return;
        }
        if (currentExcuteType == ExcuteType.ROLL)
        { return; }
        if (IsLockSocket)
        {
            return;
        }
        IsLockSocket = true;
        Debug.Log("~~~~~~~~~~~~~~BattleOutHomeRequest~~~~~~~~~~~~~~~~~~");
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "out_home");
        param.Add("id", site.ToString());
        param.Add("planeId", "plane" + (index).ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }

    public void BattleOutHomeResponse(SocketIOEvent e)
    {
        // Releases the lock and returns to ROLL before notifying the UI, so a roll requested
        // inside the callback is accepted.
        IsLockSocket = false;
        Debug.Log("[SocketIO] BattleOutHomeResponse received: " + e.name + " - " + e.data);
        currentExcuteType = ExcuteType.ROLL;
        MoveMsg moveMsg = CustomLitJson.JsonMapperHelper.ToObject<MoveMsg>(e.data.ToString());

        if (delegateOutHomeResponse != null)
        {
            delegateOutHomeResponse(moveMsg);
        }
    }

    public void BattleMoveRequest(int index)
    {
        // Locally the lock is set before BattleLogic runs. It is released when BattleLogic reports
        // through its move callback, which is BattleMoveResponse.
        if (IsLocalBattle)
        {//local move
            Debug.Log("~~~~~~~~~~~~~~BattleMoveRequest~~~~~~~~~~~~~~~~~~");
            if (IsLockSocket)
            {
                return;
            }
            IsLockSocket = true;
            Singleton<BattleLogic>.ins.MoveLogic(1, index);
            return;
        }
        if (currentExcuteType == ExcuteType.ROLL)
        { return; }
        if (IsLockSocket)
        {
            return;
        }
        IsLockSocket = true;
        Debug.Log("~~~~~~~~~~~~~~BattleMoveRequest~~~~~~~~~~~~~~~~~~");
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "move");
        param.Add("id", site.ToString());
        param.Add("planeId", "plane" + (index).ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }

    public void BattleMoveResponse(SocketIOEvent e)
    {
        // The UI is notified before the phase returns to ROLL, so a roll requested inside this
        // callback is still refused as MOVE.
        IsLockSocket = false;
        Debug.Log("[SocketIO] BattleMoveResponse received: " + e.name + " - " + e.data);
        MoveMsg moveMsg = CustomLitJson.JsonMapperHelper.ToObject<MoveMsg>(e.data.ToString());

        if (delegateMoveResponse != null)
        {
            delegateMoveResponse(moveMsg);
        }
        currentExcuteType = ExcuteType.ROLL;
    }

    public void BattleSelfway(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleSelfway received: " + e.name + " - " + e.data);
    }

    public void BattleEnd(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleEnd received: " + e.name + " - " + e.data);
    }

    /// <summary>
    /// Refused when the game is over, during MOVE, while dice or piece animations play, or while a
    /// request is pending. Only local play also requires BattleLogic's current seat to equal the
    /// local seat.
    /// </summary>
    public void PlayerRollDiceRequest()
    {
        if (IsLocalBattle)
        {
            //local roll
            if (CheckGameEnd())
            {
                return;
            }
            if (currentExcuteType == ExcuteType.MOVE || IsRollAniming || Singleton<BattleLogic>.ins.currentSite != site || IsPlayPieceAnim)
            {
                return;
            }
            Debug.Log("~~~~~~~~~~~~~~PlayerRollDiceRequest~~~~~~~~~~~~~~~~~~" + currentExcuteType);
            if (IsLockSocket)
            {
                return;
            }
            IsLockSocket = true;
            Singleton<BattleLogic>.ins.RollLogic(site,0);
            return;
        }

        if (CheckGameEnd())
        {
            return;
        }
        if (currentExcuteType == ExcuteType.MOVE || IsRollAniming || IsPlayPieceAnim)
        {
            return;
        }
        if (IsLockSocket)
        {
            return;
        }
        IsLockSocket = true;
        Debug.Log("~~~~~~~~~~~~~~PlayerRollDiceRequest~~~~~~~~~~~~~~~~~~" + selfPlayer.uid);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "roll_dice");
        param.Add("id", site.ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }

    public void PlayerRollDiceResponse(SocketIOEvent e)
    {
        // Any roll answer, from the socket or from BattleLogic, releases the lock and switches to
        // MOVE so a plane can then be moved or brought out.
        IsLockSocket = false;
        currentExcuteType = ExcuteType.MOVE;
        Debug.Log("[SocketIO] PlayerRollDiceResponse received: " + e.name + " - " + e.data);
        RollMsg rollMsg = CustomLitJson.JsonMapperHelper.ToObject<RollMsg>(e.data.ToString());
        currentPoint = rollMsg.point;
        PlayerInfo playerInfo = GetPlayer(rollMsg.uid);
        if (delegateRollResponse != null)
        {
            delegateRollResponse(rollMsg);
        }
    }

    /// <summary>
    /// 回合结束请求
    /// </summary>
    /// <param name="type">0正常  1惩罚</param>
    public void RoundOverRequest(int type = 0)
    {
        // Locally BattleLogic ends the round. Online, this client sends roundOver when it holds
        // the turn or the current player is offline or a robot; otherwise it starts polling. The
        // type value is sent in the "type" field.
        if (IsLocalBattle)
        {
            Singleton<BattleLogic>.ins.RoundOver();
            return;
        }
        if (currentPlayer != StuffObject<GameInfo>.Stuff.roleData._id && !IsAutoSendRoundRequest())
        {//如果掉线了。另外一个端口替其发送回合结束
            CheckDiedRoundOver();
            return;
        }
        Debug.Log("~~~~~~~~~~~~~~RoundOverRequest~~~~~~~~~~~~~~~~~~" + selfPlayer.uid);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "roundOver");
        param.Add("type", type.ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }

    /// <summary>
    /// 掉线玩家的客户端去检查掉线玩家是否已经结束回合
    /// </summary>
    public void CheckDiedRoundOver()
    {
        // Polls every second starting at once. A second call adds another repeating invoke, but
        // CancelInvoke by name stops them all together.
        InvokeRepeating("CheckDiedRoundOverTime", 0, 1f);
    }

    /// <summary>
    /// 定时检测掉线玩家是否已经结束回合
    /// </summary>
    void CheckDiedRoundOverTime()
    {
        // Sends a normal round-over (type 0) for the current player once they appear in
        // offlineList, then stops polling. RoundOverResponse also stops it.
        if (offlineList.Contains(currentPlayer))
        {
            Debug.Log("~~~~~~~~~~~~~~RoundOverRequest Offline~~~~~~~~~~~~~~~~~~");
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("_mt", "roundOver");
            param.Add("type", "0");
            StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
            CancelInvoke("CheckDiedRoundOverTime");
        }
    }

    public void RoundOverResponse(SocketIOEvent e)
    {
        // Polling is cancelled first so a round that has already ended is not ended again for an
        // offline player.
        CancelInvoke("CheckDiedRoundOverTime");
        IsLockSocket = false;
        Debug.Log("[SocketIO] RoundOverResponse received: " + e.name + " - " + e.data);
        currentExcuteType = ExcuteType.ROLL;
        BattleRoundOver battleRoundOver = CustomLitJson.JsonMapperHelper.ToObject<BattleRoundOver>(e.data.ToString());
        // The next turn's owner comes from the response, and the phase returns to ROLL.
        currentPlayer = battleRoundOver.uid;
        if (delegateRoundOver != null)
        {
            delegateRoundOver(battleRoundOver);
        }
    }

    public void GameLeaveRequest()
    {
        Debug.Log("~~~~~~~~~~~~~~GameLeaveRequest~~~~~~~~~~~~~~~~~");
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Escape request carrying the local seat.
        param.Add("_mt", "escape");
        param.Add("id", site.ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }

    public void PlaneEnd(SocketIOEvent e)
    {
        //选手结束游戏消息
        Debug.Log("[SocketIO] GameEnd received: " + e.name + " - " + e.data);
        // The payload is parsed as StartMsg, and only its uid is read. A uid is recorded once, and
        // no delegate is called.
        StartMsg startMsg = CustomLitJson.JsonMapperHelper.ToObject<StartMsg>(e.data.ToString());

        if (!gameEndPlayerList.Contains(startMsg.uid))
        {
            gameEndPlayerList.Add(startMsg.uid);
        }
    }
    public void GameEndRequest()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        // Sends player_result with the local seat.
        param.Add("_mt", "player_result");
        param.Add("id", site.ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }
    public bool CheckGameEnd()
    {
        // Counts seated players. The game is over once all but one have finished or escaped. For
        // example, with four seated and three listed, 3 <= 3 gives true; with two seated and one
        // listed, 1 <= 1 gives true. An empty playerList gives -1 <= 0, which is also true.
        int count = 0;
        for (int i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] != null)
            {
                count++;
            }
        }
        if (count - 1 <= gameEndPlayerList.Count + gameEspecPlayerList.Count)
        {
            return true;
        }
        return false;
    }
    public void EnemyEscape(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] EnemyEscape received: " + e.name + " - " + e.data);
        StartMsg startMsg = CustomLitJson.JsonMapperHelper.ToObject<StartMsg>(e.data.ToString());
        // A uid already listed as finished or escaped is not added again. The UI is told about the
        // escape in either case.
        if (!gameEspecPlayerList.Contains(startMsg.uid) && !gameEndPlayerList.Contains(startMsg.uid))
        {
            gameEspecPlayerList.Add(startMsg.uid);
        }
        if (delegateBattleEscape != null)
        {
            delegateBattleEscape(startMsg.uid);
        }
    }
    #endregion

    #region 玩家表情
    /// <summary>
    /// 表情 ID 表情请求
    /// </summary>
    /// <param name="faceID"></param>
    public void FaceRequest(int faceID, string targetUID)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "face");
        param.Add("id", site.ToString());
        // Face id and target uid are packed into one field separated by '&'; for example, face 7
        // for "u1" is sent as "7&u1".
        param.Add("faceId", (faceID).ToString() + "&" + targetUID);
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }
    public void FaceResponse(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] FaceResponse received: " + e.name + " - " + e.data);
        //广播表情

        FaceMsg faceMsg = CustomLitJson.JsonMapperHelper.ToObject<FaceMsg>(e.data.ToString());

        // Every face broadcast, including this client's own, is passed to the UI unchanged.
        if (delegateBroadcastFace != null)
        {
            delegateBroadcastFace(faceMsg);
        }
    }
    #endregion

    public void Clear()
    {
        // Must be checked before roomID and friendRoomID are reset, because the reset makes
        // IsLocalBattle true. Online play closes the socket and local play tears down BattleLogic.
        if (!IsLocalBattle)
        {
            StuffObject<WebSocketManager>.Stuff.Close();
        }
        else
        {
            Singleton<BattleLogic>.ins.OnDestroyThis();
        }

        playerList = new PlayerInfo[4];
        site = -1;
        roomID = -1;
        currentPlayer = "";
        currentPoint = -1;
        BattleID = "";
        battleReconnectMsg = null;
        IsRollAniming = false;
        IsPlayPieceAnim = false;
        IsLockSocket = false;
        friendRoomID = "";
        currentExcuteType = ExcuteType.ROLL;
        // Deletes the resume keys written by BattleJoinSuccess. joinUserInfoDic and offlineList
        // are instead reset by the connect methods.
        PlayerPrefs.DeleteKey(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleURL");
        PlayerPrefs.DeleteKey(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleColor");
        PlayerPrefs.DeleteKey(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleModel");
        PlayerPrefs.DeleteKey(StuffObject<GameInfo>.Stuff.roleData._id + "_BattleID");
        PlayerPrefs.DeleteKey(StuffObject<GameInfo>.Stuff.roleData._id + "_FriendRoom");
        PlayerPrefs.DeleteKey(StuffObject<GameInfo>.Stuff.roleData._id + "_IsRoom");
        gameEndPlayerList.Clear();
        gameEspecPlayerList.Clear();

        currentBattleTime = 0;
        IsEnterGame = false;
    }

    public void DebugRoll(int _value)
    {
        // Test roll with a chosen value. Local play passes the value to BattleLogic without the
        // checks or the lock used by PlayerRollDiceRequest.
        if (IsLocalBattle)
        {
            Singleton<BattleLogic>.ins.RollLogic(site, _value);
            return;
        }
        if (CheckGameEnd())
        {
            return;
        }
        // Online, the debug roll also requires the local player to hold the turn. The chosen value
        // is sent as "p".
        if (currentExcuteType == ExcuteType.MOVE || IsRollAniming || IsPlayPieceAnim || currentPlayer != StuffObject<GameInfo>.Stuff.roleData._id)
        {
            return;
        }
        if (IsLockSocket)
        {
            return;
        }
        IsLockSocket = true;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "roll_dice_debug");
        param.Add("id", site.ToString());
        param.Add("p", _value.ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }

    public void reconnection(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] reconnection received: " + e.name + " - " + e.data);
        ReconnectMsg reconnectMsg = CustomLitJson.JsonMapperHelper.ToObject<ReconnectMsg>(e.data.ToString());
        // For each uid key in ret, notifies the offline delegate with a message carrying only that
        // uid, then removes the uid from offlineList.
        foreach (var kv in reconnectMsg.ret)
        {
            OffLineMsg offLineMsg = new OffLineMsg();
            offLineMsg.uid = kv.Key;
            if (delegateOffLine != null)
            {
                delegateOffLine(offLineMsg);
            }
            if (offlineList.Contains(kv.Key))
            {
                offlineList.Remove(kv.Key);
            }
        }
    }

    /// <summary>
    /// Time value from the last battleConnect payload. readyBattle does not update it, and Clear
    /// resets it to 0.
    /// </summary>
    public int currentBattleTime = 0;
    public void ConnectEnter(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] ConnectEnter received: " + e.name + " - " + e.data);
        // The payload is parsed here only for its time; RefreshBattleInfo parses it again as the
        // full snapshot.
        BattleReconnectMsg reconnectMsg = CustomLitJson.JsonMapperHelper.ToObject<BattleReconnectMsg>(e.data.ToString());
        currentBattleTime = reconnectMsg.time;
        RefreshBattleInfo(e);
    }

    public void ReadyBattleEnter(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] ReconnectEnter received: " + e.name + " - " + e.data);
        // Same rebuild as ConnectEnter, but currentBattleTime is left unchanged.
        RefreshBattleInfo(e);
    }

    void RefreshBattleInfo(SocketIOEvent e)
    {
        battleReconnectMsg = CustomLitJson.JsonMapperHelper.ToObject<BattleReconnectMsg>(e.data.ToString());

        List<BattleUserMsg> battleUserMsgList = new List<BattleUserMsg>();
        // This pass finds the local seat, which is needed to choose the rotation array before any
        // opponent is placed.
        foreach (var kv in battleReconnectMsg.user)
        {
            battleUserMsgList.Add(kv.Value);
            if (kv.Value.uid == selfPlayer.uid)
            {
                site = kv.Value.site;
            }
        }
        // Sorting by site lines list indexes up with the rotation arrays: with four seats, index i
        // is site i + 1.
        battleUserMsgList.Sort((BattleUserMsg data1, BattleUserMsg data2) =>
        {
            if (data1.site < data2.site)
            {
                return -1;
            }
            else if (data1.site == data2.site)
            {
                return 0;
            }
            return 1;
        });
        int[] siteList = null;
        // site must be 1 to 4 here; otherwise siteList stays null and the branch for more than two
        // players cannot place opponents.
        if (site == 1)
        {
            siteList = site1List;
        }
        else if (site == 2)
        {
            siteList = site2List;
        }
        else if (site == 3)
        {
            siteList = site3List;
        }
        else if (site == 4)
        {
            siteList = site4List;
        }
        for (int i = 0; i < battleUserMsgList.Count; i++)
        {
            // A result of 1 marks a player who has ended but is not yet recorded. Four planes of
            // type 3 count as a normal finish, and fewer go to the escape list. Players already in
            // either list are skipped, so repeated snapshots do not add duplicates.
            if (battleUserMsgList[i].result == 1 && !gameEspecPlayerList.Contains(battleUserMsgList[i].uid) && !gameEndPlayerList.Contains(battleUserMsgList[i].uid))
            {
                //该选手已经结束游戏
                int planeEndCount = 0;//结束游戏基地里的小象数量
                foreach (var kv in battleUserMsgList[i].plane)
                {
                    if (kv.Value.type == 3)
                    {
                        planeEndCount++;
                    }
                }
                if (planeEndCount == 4)
                {//标准结束游戏
                    gameEndPlayerList.Add(battleUserMsgList[i].uid);
                }
                else
                {//非正常结束游戏
                    gameEspecPlayerList.Add(battleUserMsgList[i].uid);
                }
            }

            if (battleUserMsgList[i].uid == StuffObject<GameInfo>.Stuff.roleData._id)
            {//只有客户端自己
                selfPlayer.uid = StuffObject<GameInfo>.Stuff.roleData._id;
                selfPlayer.name = StuffObject<GameInfo>.Stuff.roleData.name;
                selfPlayer.Color = colorList[0];
                    selfPlayer.icon = StuffObject<GameInfo>.Stuff.roleData.Icon;
                // For matchmaking, coin starts from the item manager and loses the 11001 entry
                // cost. When emojiCostKey is 11001 it also loses emojiCostVal per face sent. For
                // example, 1000 coins with an entry of 200, a cost of 10 and 3 faces gives 770.
                selfPlayer.coin = StuffObject<GameInfo>.Stuff.itemManager.Coin;
                if (!IsRoomBattle)
                {
                    BattleTypesRow battleTypesRow = StuffObject<StaticData>.Stuff.BattleTypesTable[roomID];
                    if (battleTypesRow.sub.id == 11001)//金币
                    {
                        selfPlayer.coin = StuffObject<GameInfo>.Stuff.itemManager.Coin - battleTypesRow.sub.num;
                    }
                    int costItemID = (int)StuffObject<StaticData>.Stuff.BaseTable["emojiCostKey"];
                    int costItemCount = (int)StuffObject<StaticData>.Stuff.BaseTable["emojiCostVal"];
                    if (costItemID == 11001)
                    {
                        selfPlayer.coin -= (costItemCount * battleUserMsgList[i].face);
                    }
                }

                // hp starts at 5 and loses one per disconnect, so 2 disconnects give 3.
                selfPlayer.hp = 5 - battleUserMsgList[i].disconnectTime;
                selfPlayer.site = battleUserMsgList[i].site;
                selfPlayer.killNumber = battleUserMsgList[i].killed;
                selfPlayer.killed = battleUserMsgList[i].killNumber;
                selfPlayer.maxPoint = battleUserMsgList[i].maxPoint;
                playerList[0] = selfPlayer;
            }
            else
            {
                PlayerInfo robot = new PlayerInfo();
                if (battleUserMsgList[i].uid.Substring(0, 1) == "z" && battleUserMsgList[i].uid.Length == 5)
                {
                    robot.uid = battleUserMsgList[i].uid;
                    int nameIndex1 = int.Parse(battleUserMsgList[i].uid.Substring(1, 2));
                    int nameIndex2 = int.Parse(battleUserMsgList[i].uid.Substring(3, 2));
                    robot.name = StuffObject<StaticData>.Stuff.AutoNameFirstTable[nameIndex1].fName;
                    robot.name += " " + StuffObject<StaticData>.Stuff.AutoNameFirstTable[nameIndex2].fName;
                    robot.icon = (nameIndex1 % 10 + 1).ToString();
                    robot.union = nameIndex2 % 10 + 1;
                    robot.isRobot = true;
                }
                else
                {
                    robot.uid = battleUserMsgList[i].uid;
                    robot.name = battleUserMsgList[i].name;
                    robot.icon = battleUserMsgList[i].icon;
                }
                robot.coin = 0;
                robot.hp = 5 - battleUserMsgList[i].disconnectTime;
                robot.site = battleUserMsgList[i].site;
                robot.killNumber = battleUserMsgList[i].killed;
                robot.killed = battleUserMsgList[i].killNumber;
                robot.maxPoint = battleUserMsgList[i].maxPoint;
                // With the local player at site 3 (site3List 2, 3, 0, 1), sorted users at sites 1,
                // 2 and 4 go to slots 2, 3 and 1. With only two users, the opponent always goes to
                // slot 2.
                if (battleUserMsgList.Count > 2)
                {
                    robot.Color = colorList[siteList[i]];
                    playerList[siteList[i]] = robot;
                }
                else
                {
                    robot.Color = colorList[2];
                    playerList[2] = robot;
                }
            }
        }
        // nextPlayer is looked up as a string key in user, so that key must be present.
        currentPlayer = battleReconnectMsg.user[battleReconnectMsg.nextPlayer.ToString()].uid;
        // A game already on screen receives the reconnect notification; otherwise the snapshot
        // starts the game view.
        if (IsEnterGame)
        {
            if (delegateReconnectGame != null)
            {
                delegateReconnectGame();
            }
        }
        else
        {
            if (delegateStartGame != null)
            {
                delegateStartGame();
            }
        }
    }

    public void roomEmpty(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] roomEmpty received: " + e.name + " - " + e.data);
        Util.Dialog(DialogStyle.DS_ConfirmOnly, Localization.Get("PI_NOTICE"), Localization.Get("PI_battleover"),
            (str) =>
            {
                // Only the "ok" result clears the battle, returns to MainPage and destroys the
                // pooled BattlePage.
                if (str == "ok")
                {
                    Clear();
                    StuffObject<UIEngine>.Stuff.BackTo<MainPage>();
                    StuffObject<UIEngine>.Stuff.DestroyFromPool("BattlePage");
                }
            }
        );
    }

    public void SendReadyBattle()
    {
        Debug.Log("SendReadyBattle");
        // Asks the battle server for state again; readyBattle replies arrive in ReadyBattleEnter.
        StuffObject<WebSocketManager>.Stuff.Emit("readyBattle");
    }

    public void BeginBattle()
    {
        Debug.Log("BeginBattle");
        // Sends a hello message with no seat id.
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("_mt", "hello");
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(param));
    }
}
