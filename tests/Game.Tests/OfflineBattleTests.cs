using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J21 battle against the computer (BattleLogic plays the server's part), J25's offline controls: quit dialog, sound toggles, record panel
public class OfflineBattleTests
{
    static BattleManager BM => BattleManager.ins;

    // new role (the guide's two main-page steps), then the main page's offline button -> search page meets the computer -> board
    static BattlePage StartOffline(GameRun run, bool newRole = true)
    {
        if (newRole)
        {
            run.CreateGuestRole("Off");
            run.TapThroughGuide();
            run.WaitForPage<MainPage>();
        }
        run.Click("MainPage/btnPlayOffLine");
        run.WaitForPage<BattleSearchPage>();
        Assert.True(run.RunUntil(() => run.Text("BattleSearchPage/player3/name") == "Computer", 5));
        return run.WaitForPage<BattlePage>(10);
    }

    [Fact]
    public void PlayerRollingSixesWinsAndGetsTheOfflineReward()
    {
        using var run = new GameRun();
        var page = StartOffline(run);
        string me = GameInfo.Stuff.roleData._id;
        int sixes = 0;
        Time.timeScale = 20;
        // the player clicks every own piece (only a ready one acts) and rolls when it is his turn, until the result page;
        // BattleLogic's own debug roll shortens the game: a six, or what a piece lacks to reach the end (56) exactly
        Assert.True(run.RunUntil(() =>
        {
            if (run.Top is BattleResultPage) return true;
            if (BM.currentPlayer != me) return false;
            foreach (var p in page.pieceDic.Values.Where(p => p.uid == me)) p.btnClick.onClick.Invoke();
            if (BM.IsRollAniming || BM.IsPlayPieceAnim || BM.CheckGameEnd()) return false;
            var near = page.pieceDic.Values.FirstOrDefault(p => p.uid == me && p.currentType > 0 && p.currentIndex > 50 && p.currentIndex < 56);
            int point = near == null ? 6 : 56 - near.currentIndex;
            if (point == 6) sixes++;
            BM.DebugRoll(point);
            return false;
        }, 240), "no result page; exceptions: " + string.Join("; ", run.Exceptions));
        Assert.Equal(me, BM.gameEndPlayerList[0]);
        Assert.Equal(sixes.ToString(), run.Text("BattlePage/recordPanel/sexValue"));
        var result = (BattleResultPage)run.Top;
        Assert.True(result.SuccessObj.activeSelf);
        Assert.True(run.RunUntil(() => GameInfo.Stuff.itemManager.Coin == 1050, 5));
        Assert.Equal(1, GameInfo.Stuff.dailyManager.Today.offlineBattle);
        Assert.Equal("+50", run.Text("BattleResultPage/grid/playerTemplate(Clone)/coinText"));
        run.Click("BattleResultPage/btnClose");
        Assert.True(run.RunUntil(() => run.UI.FindPage<BattlePage>() == null && run.Top is MainPage, 5));
        Assert.Equal("1050", run.Text("MainPage/textGoldNum"));
        Assert.Empty(run.Exceptions);
    }

    // BattleLogic's rules through its own calls (site 1 me, site 3 the computer), read back as BattleManager reads them;
    // no frame runs, so the computer never acts on its own
    [Fact]
    public void LogicTurnsCapturesSafeCellsAndTheEnd()
    {
        using var run = new GameRun();
        run.WaitForPage<LoginPage>();
        GameInfo.Stuff.roleData = new RoleData { _id = "me" };
        var logic = Singleton<BattleLogic>.ins;
        logic.InitLogic();
        var ev = new List<SocketIO.SocketIOEvent>();
        logic.delegateRollDice = logic.delegateMove = logic.delegateOutHome = logic.delegateRoundOver = logic.delegateGameEnd = ev.Add;
        T Last<T>(string name) => CustomLitJson.JsonMapperHelper.ToObject<T>(ev.Last(e => e.name == name).data.ToString());
        string Next() { logic.RoundOver(); return Last<StartMsg>("roundOver").uid; }
        // a roll of mine; then the given piece moves unless the roll already moved my only movable piece
        List<MoveEventMsg> Go(int site, int plane, int point)
        {
            ev.Clear();
            logic.RollLogic(1, point);
            if (!ev.Any(e => e.name == "move")) logic.MoveLogic(site, plane);
            return ev.Any(e => e.name == "move") ? Last<MoveMsg>("move").ret : null;
        }

        // a six gives another turn, twice; the third passes the turn
        for (int i = 0; i < 3; i++) { logic.RollLogic(1, 6); Assert.Equal(i < 2 ? "me" : "computer", Next()); }
        Assert.Equal("me", Next());
        // the computer's piece out (own start, board cell 26) and 29 cells on: board cell 3, not safe
        logic.OutHomeLogic(3, 1);
        for (int i = 0; i < 5; i++) Go(3, 1, 5);
        Assert.Equal(29, Go(3, 1, 4)[0].p);
        // my piece out on a six, then a 3 moves my only piece by itself onto cell 3: the computer's piece goes home
        logic.RollLogic(1, 6);
        logic.OutHomeLogic(1, 1);
        Assert.Equal(0, Last<MoveMsg>("out_home").ret[0].p);
        var ret = Go(1, 1, 3);
        Assert.Equal(new[] { "me:3:1", "computer:0:0" }, ret.Select(e => e.uid + ":" + e.p + ":" + e.type));
        Assert.Equal("me", Next());    // a capture gives another turn
        // no capture on a safe cell (the computer's start, board cell 26)
        logic.OutHomeLogic(3, 2);
        for (int i = 0; i < 4; i++) Go(1, 1, 5);
        Assert.Single(Go(1, 1, 3));
        // into the home column (51-55), then a move past the end (56) is no move and ends the turn
        for (int i = 0; i < 4; i++) Go(1, 1, 6);
        Assert.Equal("me:54:2", Go(1, 1, 4).Select(e => e.uid + ":" + e.p + ":" + e.type).Single());
        Assert.Null(Go(1, 1, 3));
        Assert.Equal("computer", Last<StartMsg>("roundOver").uid);
        Assert.Equal("me", Next());
        // exactly 56 finishes the piece and gives another turn
        Assert.Equal(3, Go(1, 1, 2)[0].type);
        Assert.Equal("me", Next());
        Assert.Equal(new[] { "Plane 1 address error 57" }, run.Exceptions);
    }

    [Fact]
    public void QuitDialogTogglesSoundAndLeavesTheBattle()
    {
        using var run = new GameRun();
        var page = StartOffline(run);
        run.Click("BattlePage/recordPanel/btnDetailPanel");
        Assert.Equal(180f, page.recordPanel.arrowImage.transform.eulerAngles.z);
        // the dialog opened mid-roll and cancelled: the battle page went on beneath it and the roll ends
        Assert.True(run.RunUntil(() => BM.currentPlayer == GameInfo.Stuff.roleData._id && !BM.IsPlayPieceAnim, 20));
        run.Click("BattlePage/playerInfoPanel0/DiceRoot");
        Assert.True(BM.IsRollAniming);
        run.Click("BattlePage/btnCloseObj");
        var quit = run.WaitForPage<BattleQuitPage>();
        Assert.False(quit.btnSE.isOn);
        quit.btnSE.isOn = true;
        quit.btnVolume.isOn = true;
        Assert.Equal(0f, VideoMgr.Stuff.m_se_source.volume);
        Assert.Equal(0f, VideoMgr.Stuff.m_music_source.volume);
        run.Click("BattleQuitPage/btnCancelQuitBattle");
        run.WaitForPage<BattlePage>();
        Assert.True(BM.IsRollAniming);
        Assert.True(run.RunUntil(() => !BM.IsRollAniming, 5));
        run.Click("BattlePage/btnCloseObj");
        quit = run.WaitForPage<BattleQuitPage>();
        Assert.True(quit.btnSE.isOn && quit.btnVolume.isOn);
        quit.btnSE.isOn = false;
        Assert.NotEqual(0f, VideoMgr.Stuff.m_se_source.volume);

        run.Click("BattleQuitPage/btnConfirmQuitBattle");
        run.WaitForPage<MainPage>();
        Assert.Null(run.UI.FindPage<BattlePage>());
        Assert.All(BM.playerList, Assert.Null);
        // a second game after leaving starts clean
        page = StartOffline(run, false);
        Assert.Equal(8, page.pieceDic.Count);
        Assert.Empty(run.Exceptions);
    }
}
