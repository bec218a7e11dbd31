using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

// J23 friend room (the second member is a plain socket.io client in the test), J25 online parts
public class FriendRoomTests
{
    static BattleManager BM => BattleManager.ins;

    // a second player: logged in over HTTP, then the queue socket and, once matched, the battle socket
    sealed class Friend : IDisposable
    {
        public string Id, Name = "Fr" + new Random().Next(100000, 999999), Sess;
        public readonly ConcurrentQueue<(string ev, string data)> Got = new ConcurrentQueue<(string, string)>();
        SocketIOClient.SocketIO queue, battle;

        public Friend()
        {
            using var http = new HttpClient();
            JsonElement Get(string url) => JsonDocument.Parse(http.GetStringAsync(url).Result).RootElement.GetProperty("ret");
            string access = Get("http://127.0.0.1:18080/login?username=" + Guid.NewGuid()).GetProperty("access").GetString();
            Sess = Get("http://127.0.0.1:18081/s1/login?access=" + access).GetProperty("cookie").GetProperty("val").GetString();
            Id = Get($"http://127.0.0.1:18081/s1/role/create?name={Name}&icon=1&union=1&sess={Sess}").GetProperty("_id").GetString();
        }

        SocketIOClient.SocketIO Open(string path, NameValueCollection q)
        {
            var c = new SocketIOClient.SocketIO(new Uri("http://127.0.0.1:" + (path == "" ? 18082 : 18083)), new SocketIOClient.SocketIOOptions
            { Path = path == "" ? "/socket.io" : path, Query = q, EIO = SocketIOClient.Common.EngineIO.V4,
              Transport = SocketIOClient.Common.TransportProtocol.WebSocket, AutoUpgrade = false, Reconnection = false }, null);
            c.OnAny((ev, ctx) => { Got.Enqueue((ev, ctx.RawText)); return Task.CompletedTask; });
            c.ConnectAsync().Wait();
            return c;
        }

        public void LeaveRoom() => Task.Run(() => queue.EmitAsync("leave").Wait());

        public void Join(string code) => Task.Run(() =>
        {
            queue?.Dispose();
            queue = Open("", new NameValueCollection { { "token", "1|" + Id + "|" + Sess } });
            queue.EmitAsync("room_join", new object[] { code }).Wait();
        });

        public void EnterBattle(string bid) => Task.Run(() =>
        {
            battle = Open("/socket.io/s", new NameValueCollection { { "bid", bid }, { "uid", Id } });
            Send(new JsonObject { ["_mt"] = "hello" });
        });

        public void Send(JsonObject m) => Task.Run(() => battle.EmitAsync("message", new object[] { m }).Wait());

        public bool Has(string ev) => Got.Any(g => g.ev == ev);

        // one scripted step of the friend's turn: sends a message and waits for the server's answer event
        public void Step(GameRun run, string mt, string ev)
        {
            int n = Got.Count(g => g.ev == ev);
            Send(new JsonObject { ["_mt"] = mt, ["p"] = "6", ["planeId"] = "plane1" });
            Assert.True(run.RunUntil(() => Got.Count(g => g.ev == ev) > n, 10), mt);
        }

        public void Leave() => Task.Run(() => battle.DisconnectAsync().Wait());

        public void Dispose() { queue?.Dispose(); battle?.Dispose(); }
    }

    static void NewRole(GameRun run)
    {
        run.CreateGuestRole("Fo");
        run.TapThroughGuide();
        run.WaitForPage<MainPage>();
    }

    // the game creates a room, the friend joins by its code, the owner starts; returns the battle page
    static BattlePage OpenRoomAndStart(GameRun run, Friend friend)
    {
        run.WaitForPage<BattleRoomPage>();
        run.Click("BattleRoomPage/btnCreateRoom");
        var room = run.WaitForPage<BattleCreateRoomPage>();
        Assert.True(run.RunUntil(() => room.RoomNumber.text.Length == 6, 10));
        string code = room.RoomNumber.text;
        run.Click("BattleCreateRoomPage/btnShareRoom");
        Assert.EndsWith(code, SystemShare.LastShared.Split('\n')[1]);
        friend.Join(code);
        Assert.True(run.RunUntil(() => room.playerList[1].playerNameText.text == friend.Name, 10));
        Assert.True(run.RunUntil(() => friend.Got.Any(g => g.ev == "room" && g.data.Contains(GameInfo.Stuff.roleData.name)), 10));
        run.Click("BattleCreateRoomPage/btnStarObj");
        Assert.True(run.RunUntil(() => friend.Has("success"), 10));
        string bid = JsonNode.Parse(friend.Got.First(g => g.ev == "success").data)[1]["id"].ToString();
        friend.EnterBattle(bid);
        return run.WaitForPage<BattlePage>(20);
    }

    [Fact]
    public void FriendRoomWrongCodeCreateJoinStartBattleResultAndLeave()
    {
        using var run = new GameRun();
        using var friend = new Friend();
        NewRole(run);
        run.Click("MainPage/btnEnterBattleRoom");

        // a wrong code: the server's error text, back on the room page
        run.WaitForPage<BattleRoomPage>();
        run.Click("BattleRoomPage/btnJoinRoom");
        run.WaitForPage<BattleJoinPage>();
        run.Type("BattleJoinPage/inputField", "000000");
        run.Click("BattleJoinPage/btnJoin");
        Assert.Equal("Room not found.", run.WaitForPage<Dialog>(10).textInfo.text);
        run.Click("Dialog/btnOk");

        var page = OpenRoomAndStart(run, friend);
        string me = GameInfo.Stuff.roleData._id;
        Assert.Equal(friend.Name, BM.GetPlayer(friend.Id).name);
        // my six brings a piece out
        Assert.True(run.RunUntil(() =>
        {
            if (page.pieceDic.Values.Any(p => p.uid == me && p.currentType == 1)) return true;
            if (BM.currentPlayer == me && BM.currentPoint == 6)
            {
                foreach (var p in page.pieceDic.Values.Where(p => p.uid == me)) p.btnClick.onClick.Invoke();
                run.Click("BattlePage/playerInfoPanel0/DiceRoot");
            }
            else BM.DebugRoll(6);
            return false;
        }, 30));
        // my 3 and the friend's 6 (out), 6, 6; my 1 and its 6, 6, 6: it lands on my cell (4) and sends me home
        int[] mine = { 3, 1 };
        for (int t = 0; t < 2; t++)
        {
            Assert.True(run.RunUntil(() => BM.currentPlayer == me, 10));
            Assert.True(run.RunUntil(() => { BM.DebugRoll(mine[t]); return BM.currentPlayer == friend.Id; }, 20));
            for (int i = 0; i < 3; i++)
            {
                friend.Step(run, "roll_dice_debug", "roll_dice");
                string act = t == 0 && i == 0 ? "out_home" : "move";
                friend.Step(run, act, act);
                if (i < 2 || t == 0) friend.Step(run, "roundOver", "roundOver");
            }
        }
        Assert.Contains("\"type\":0", friend.Got.Last(g => g.ev == "move").data);
        Assert.True(run.RunUntil(() => page.pieceDic.Values.All(p => p.uid != me || p.currentType == 0), 10));

        // the friend escapes: I win, the result goes back to the room page
        friend.Send(new JsonObject { ["_mt"] = "escape" });
        var result = run.WaitForPage<BattleResultPage>(20);
        Assert.True(result.SuccessObj.activeSelf);
        run.Click("BattleResultPage/btnClose");
        run.WaitForPage<BattleRoomPage>();

        // a new room: the friend joins and leaves (its seat empties, start greys out), then the owner leaves
        run.Click("BattleRoomPage/btnCreateRoom");
        var room = run.WaitForPage<BattleCreateRoomPage>();
        Assert.True(run.RunUntil(() => room.RoomNumber.text.Length == 6, 10));
        friend.Join(room.RoomNumber.text);
        Assert.True(run.RunUntil(() => room.playerList[1].player.activeSelf && room.btnStartImage.color == UnityEngine.Color.white, 10));
        friend.LeaveRoom();
        Assert.True(run.RunUntil(() => !run.Find("BattleCreateRoomPage/playerList1/player/playerNameText").activeInHierarchy && room.btnStartImage.color == UnityEngine.Color.grey, 10));
        run.Click("BattleCreateRoomPage/btnClose");
        run.WaitForPage<BattleRoomPage>();
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void OnlineTimerEmojiProfileLivesAndEscape()
    {
        using var run = new GameRun();
        using var friend = new Friend();
        NewRole(run);
        run.Click("MainPage/btnEnterBattleRoom");
        var page = OpenRoomAndStart(run, friend);
        string me = GameInfo.Stuff.roleData._id;
        var panel = page.playerInfoPanel[2];
        Assert.True(run.RunUntil(() => panel.player?.uid == friend.Id, 10));

        // my turn's timer runs down
        Assert.True(run.RunUntil(() => page.playerInfoPanel[0].TimeImage.fillAmount < 0.99f, 5));
        // an emoji to the friend: the server passes it on naming the target
        run.Click("BattlePage/playerInfoPanel2/btnFace/btnFace3");
        run.Click("BattlePage/facePanel/faceGrid/tempEnjoyUnit(Clone)");
        Assert.True(run.RunUntil(() => friend.Got.Any(g => g.ev == "face" && g.data.Contains("1&" + friend.Id)), 10));
        // the friend's profile from 121
        run.Click("BattlePage/playerInfoPanel2/headImage");
        Assert.Equal(friend.Name, run.WaitForPage<RoleInfoPage>(10).texPlayerName.text);
        run.Click("RoleInfoPage/btnClose");
        run.WaitForPage<BattlePage>();

        // my roll passes the turn; the friend goes offline: no action on its turn costs a life
        Assert.True(run.RunUntil(() => { BM.DebugRoll(1); return BM.currentPlayer == friend.Id; }, 15));
        friend.Leave();
        Assert.True(run.RunUntil(() => panel.hpList.Count(h => h.enabled) == 4, 15));

        // the friend is back; my escape through the quit dialog reaches it
        friend.EnterBattle(BM.BattleID);
        Assert.True(run.RunUntil(() => friend.Got.Count(g => g.ev == "battleConnect") == 2, 10));
        run.Click("BattlePage/btnCloseObj");
        run.WaitForPage<BattleQuitPage>();
        run.Click("BattleQuitPage/btnConfirmQuitBattle");
        Assert.True(run.RunUntil(() => friend.Got.Any(g => g.ev == "someone_escape" && g.data.Contains(me)), 10));
        run.WaitForPage<BattleRoomPage>(15);   // one who escapes a room battle goes straight back to the room
        Assert.Empty(run.Exceptions);
    }
}
