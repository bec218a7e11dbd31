using System;
using SocketIO;
using UnityEngine;
using Xunit;

// J22 cancel before the match, J24 reconnect to an unfinished battle, J27 launch link into a friend room
public class ReconnectTests
{
    static BattleManager BM => BattleManager.ins;

    // Cancel turns white after the page's 10 s, before the server's robots come (12 s): "leave", back to the ready page, no match
    [Fact]
    public void CancelBeforeTheMatchLeavesTheQueue()
    {
        using var run = new GameRun();
        OnlineBattleTests.NewRole(run);
        run.Click("MainPage/btnPlayOnLine");
        run.WaitForPage<BattleReadyPage>();
        run.Click("BattleReadyPage/BtnPlayImage");
        var search = run.WaitForPage<BattleSearchPage>();
        run.Click("BattleSearchPage/BtnCancel");   // too early: ignored
        Assert.Same(search, run.Top);
        Assert.True(run.RunUntil(() => search.BtnCancelImage.color == Color.white, 11));
        run.Click("BattleSearchPage/BtnCancel");
        run.WaitForPage<BattleReadyPage>();
        run.Wait(3);
        Assert.IsType<BattleReadyPage>(run.Top);
        Assert.False(PlayerPrefs.HasKey(GameInfo.Stuff.roleData._id + "_BattleURL"));
        Assert.Empty(run.Exceptions);
    }

    // J24: the game is closed during a matched four-seat battle, after an emoji; the next start opens BattleReconnectPage and
    // rejoins the same battle, its gold less the entry and emoji costs once (119 charges them); escaping then brings the result page
    [Fact]
    public void UnfinishedMatchedBattleComesBackOnTheNextStart()
    {
        using var run = new GameRun();
        OnlineBattleTests.NewRole(run);
        run.Click("MainPage/btnPlayOnLine");
        var first = OnlineBattleTests.Match(run, "200");
        string battle = BM.BattleID, robot = BM.playerList[2].uid;
        run.Click("BattlePage/playerInfoPanel2/btnFace/btnFace3");
        run.Click("BattlePage/facePanel/faceGrid/tempEnjoyUnit(Clone)");
        Assert.Equal("790", run.Text("BattlePage/playerInfoPanel0/coinText"));
        Assert.True(run.RunUntil(() => first.faceRoot.childCount > 0, 10));   // the server passed it on
        run.Shutdown();

        using var next = new GameRun(run.DataPath);
        next.WaitForPage<BattleReconnectPage>(60);
        var page = next.WaitForPage<BattlePage>(15);
        Assert.Equal(battle, BM.BattleID);
        Assert.True(next.RunUntil(() => BM.reconnectMsg != null && BM.playerList[2] != null, 10));
        Assert.Equal(robot, BM.playerList[2].uid);
        Assert.True(next.RunUntil(() => next.Text("BattlePage/playerInfoPanel0/coinText") == "790", 5));
        page.BtnClose();
        next.WaitForPage<BattleQuitPage>().BtnConfirmQuitBattle();
        Assert.False(next.WaitForPage<BattleResultPage>(15).SuccessObj.activeSelf);
        Assert.True(next.RunUntil(() => GameInfo.Stuff.itemManager.Coin == 790, 10));
        Assert.Empty(next.Exceptions);
    }

    // J27: a launch link ?room=<code> (a room another player made on the queue server) takes the main page into that room
    [Fact]
    public void LaunchLinkJoinsTheFriendRoomWhoseBattleComesBackOnTheNextStart()
    {
        string token;
        Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "app://open?room");   // a link without a value is left alone
        using (var first = new GameRun())
        {
            try { OnlineBattleTests.NewRole(first); } finally { Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", null); }
            token = "1|" + GameInfo.Stuff.roleData._id + "|" + GameInfo.Stuff.userGameServerInfo.cookie.val;
            Assert.Empty(first.Exceptions);
        }
        using var run = new GameRun();
        var owner = new GameObject("owner").AddComponent<SocketIOComponent>();
        owner.url = "ws://127.0.0.1:18082/socket.io/?EIO=4&transport=websocket&token=" + Uri.EscapeDataString(token);
        string code = null, joined = null;
        owner.On("join", e => code = e.data["id"].str);
        owner.On("online", e => joined = e.data["uid"].str);
        owner.On("open", e => owner.Emit("room_create"));
        owner.Connect();
        Assert.True(run.RunUntil(() => code != null, 10));
        Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", "https://play.example/launch?room=" + code);
        try
        {
            run.CreateGuestRole("Ln");
            run.TapThroughGuide();
            run.WaitForPage<BattleCreateRoomPage>(15);
            Assert.Equal(code, run.Text("BattleCreateRoomPage/RoomNumber"));
            Assert.True(run.RunUntil(() => joined == GameInfo.Stuff.roleData._id, 10));
        }
        finally { Environment.SetEnvironmentVariable("GAME_LAUNCH_URL", null); }

        // J24 friend-room variant: the owner starts, the game is closed mid-battle and rejoins it (and its room) on the next start
        owner.Emit("room_start");
        run.WaitForPage<BattlePage>(15);
        string battle = BM.BattleID;
        Assert.Empty(run.Exceptions);
        run.Shutdown();
        using var next = new GameRun(run.DataPath);
        next.WaitForPage<BattleReconnectPage>(60);
        next.WaitForPage<BattlePage>(15);
        Assert.Equal(battle, BM.BattleID);
        Assert.Equal(code, BM.friendRoomID);
        Assert.True(next.RunUntil(() => BM.reconnectMsg != null, 10));
        Assert.Empty(next.Exceptions);
    }
}
