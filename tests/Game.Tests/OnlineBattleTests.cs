using System.Linq;
using UnityEngine;
using Xunit;

// J22 matched online battle (queue and battle servers of the servers stand-in, robots in the free seats), J26 extra-ad page
public class OnlineBattleTests
{
    static BattleManager BM => BattleManager.ins;

    internal static void NewRole(GameRun run)
    {
        run.CreateGuestRole("On");
        run.TapThroughGuide();
        run.WaitForPage<MainPage>();
    }

    // ready page: the mode of that entry cost (500 gold: mode 2), red; 121, the search page, the queue's robots, the battle server's board
    internal static BattlePage Match(GameRun run, string cost = "500")
    {
        var ready = run.WaitForPage<BattleReadyPage>();
        Assert.True(run.RunUntil(() => { if (run.Text("BattleReadyPage/consumeText") == cost) return true; run.Click("BattleReadyPage/BtnRight"); return false; }, 5));
        ready.redToggle.isOn = true;
        run.Click("BattleReadyPage/BtnPlayImage");
        run.WaitForPage<BattleSearchPage>();
        Assert.True(run.RunUntil(() => run.Find("BattleSearchPage/player3").activeSelf, 20));
        return run.WaitForPage<BattlePage>(15);
    }

    [Fact]
    public void MatchedBattleWithARobotTurnsEscapeResultAndExtraAd()
    {
        using var run = new GameRun();
        NewRole(run);
        string me = GameInfo.Stuff.roleData._id;
        run.Click("MainPage/btnPlayOnLine");
        var page = Match(run);
        var robot = BM.playerList[2];
        Assert.True(robot.isRobot);
        Assert.True(run.RunUntil(() => run.Text("BattlePage/playerInfoPanel2/playerNameText") == robot.name, 5));
        Assert.Equal(robot.name, StaticData.Stuff.AutoNameFirstTable[int.Parse(robot.uid.Substring(1, 2))].fName + " "
            + StaticData.Stuff.AutoNameFirstTable[int.Parse(robot.uid.Substring(3, 2))].fName);
        Assert.Equal(3, BM.playerList[0].Color);
        Assert.Equal(1, robot.Color);
        Assert.Equal("500", run.Text("BattlePage/playerInfoPanel0/coinText"));

        // server rolls until a six brings a piece out (the player picks it); the robot's turns pass back to me
        Time.timeScale = 10;
        int robotRolls = 0;
        var onRoll = BM.delegateRollResponse;
        BM.delegateRollResponse = m => { if (m.uid == robot.uid) robotRolls++; onRoll(m); };
        Assert.True(run.RunUntil(() =>
        {
            if (page.pieceDic.Values.Any(p => p.uid == me && p.currentType == 1)) return true;
            if (BM.currentPlayer != me) return false;
            foreach (var p in page.pieceDic.Values.Where(p => p.uid == me)) p.btnClick.onClick.Invoke();   // a six: pick a piece
            run.Click("BattlePage/playerInfoPanel0/DiceRoot");
            return false;
        }, 90));
        Assert.True(robotRolls >= 1 || BM.currentPoint == 6);

        // escape: a loss, 119 settles it on the server (one match played); a matched battle hides btnCloseObj, so its handler is called
        page.BtnClose();
        run.WaitForPage<BattleQuitPage>();
        run.Click("BattleQuitPage/btnConfirmQuitBattle");
        var result = run.WaitForPage<BattleResultPage>(15);
        Assert.False(result.SuccessObj.activeSelf);
        Assert.True(run.RunUntil(() => GameInfo.Stuff.roleData.totalMatch == 1, 10));
        Assert.Equal(500, GameInfo.Stuff.itemManager.Coin);

        // J26: a second loss at 500 leaves 0 gold: the extra-ad page offers the ad, 110 pays 200
        run.Click("BattleResultPage/btnClose");
        Match(run);
        run.Find("BattlePage").GetComponent<BattlePage>().BtnClose();
        run.WaitForPage<BattleQuitPage>();
        run.Click("BattleQuitPage/btnConfirmQuitBattle");
        Assert.Equal("ExADWatchPage", run.WaitForPage<ADWatchPage>(15).name);
        run.Click("ExADWatchPage/btnWatch");
        Assert.True(run.RunUntil(() => GameInfo.Stuff.itemManager.Coin == 200, 15));
        Assert.Empty(run.Exceptions);
    }
}
