/*
 * Plays the dice board, lottery wheel, ranking list and treasure draw end to end through GameRun.
 * Each test clicks UI paths from the main page and asserts on page text, item counts and role
 * data. The static helpers fit together as follows: NewRole makes a guest role and passes the
 * guide. Call sends a raw HTTP command and unwraps its ret after checking that code is 0.
 * GiveTickets and Bettor prepare server state through the test routes and through other players'
 * sessions. Each test owns its GameRun through using, and every test ends by checking
 * run.Exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using TurnLottery;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J28-J31: dice board, treasure draw, lottery wheel, ranking list, from the main page against the servers stand-in
public class MiniGameTests
{
    /// <summary>
    /// The platform's base URL on loopback at GameRun.PlatformPort; the login route and the test
    /// routes give, win and clock all hang off it.
    /// </summary>
    static readonly string Plat = "http://127.0.0.1:" + GameRun.PlatformPort;
    /// <summary>
    /// The server dictionary is read again at each use, so the URL follows whatever LoginInfo holds
    /// at that moment, with /s1 appended.
    /// </summary>
    static string GameUrl => LoginInfo.Stuff.gameServerInfoDic["1"].remote + "/s1";
    static StaticData Data => StaticData.Stuff;
    /// <summary>
    /// This is re-read from GameInfo.Stuff at each use, so counts taken before and after a request
    /// come from the manager that is current at each moment.
    /// </summary>
    static ItemManager Items => GameInfo.Stuff.itemManager;

    // new guest role on the main page (the guide's two main-page steps played as its Inspector wiring does)
    static string NewRole(GameRun run)
    {
        // The returned name is what the test routes take as name= and what the ranking and
        // treasure tests compare against on screen.
        string name = run.CreateGuestRole("Mg");
        run.TapThroughGuide();
        run.WaitForPage<MainPage>();
        return name;
    }

    // one HTTP command as the game sends it; returns its ret (code must be 0)
    static JsonElement Call(string url)
    {
        using var http = new HttpClient();
        // The .Result blocks until the reply is in. Clone detaches ret from the parsed
        // JsonDocument so it can be used on its own.
        var root = JsonDocument.Parse(http.GetStringAsync(url).Result).RootElement;
        // On a non-zero code the failure message carries the URL and the err property, so a
        // failing setup call shows which route failed and why.
        Assert.True(root.GetProperty("code").GetInt32() == 0, url + " -> " + root.GetProperty("err"));
        return root.GetProperty("ret").Clone();
    }

    // test setup (route /test/give), then the game's own item fetch (103) brings the count
    static void GiveTickets(GameRun run, string name, int num)
    {
        // This changes the server only; Items.Card on the client stays stale until the fetch on
        // the next line.
        Call($"{Plat}/test/give?name={name}&id=11003&num={num}");
        run.Request(103);
    }

    // another player through the servers' commands (platform login, game login, role creation); returns its bet URL (128)
    static string Bettor(int tickets)
    {
        // Random.Next's upper bound is exclusive, so names run from Bt100000 to Bt999998.
        string name = "Bt" + new System.Random().Next(100000, 999999);
        // A fresh GUID username makes a new platform account on each call; its access token is in
        // ret.access.
        string access = Call($"{Plat}/login?username={Guid.NewGuid()}").GetProperty("access").GetString();
        // Game login returns the session under ret.cookie.val; every later call of this player
        // passes it as sess.
        string sess = Call($"{GameUrl}/login?access={access}").GetProperty("cookie").GetProperty("val").GetString();
        Call($"{GameUrl}/role/create?name={name}&sess={sess}");
        Call($"{Plat}/test/give?name={name}&id=11003&num={tickets}");
        // The URL is returned, not called. Each Call on it places one bet of this player, so the
        // caller decides how many bets are placed. The ticket count given above has to cover them,
        // at 10 per bet as the bet dialog states.
        return $"{GameUrl}/treasure/submit?sess={sess}";
    }

    /// <summary>
    /// WaitForPage returns the Dialog page, and its text is read directly.
    /// </summary>
    static string DialogText(GameRun run) => run.WaitForPage<Dialog>().textInfo.text;

    static void CloseDialog(GameRun run)
    {
        run.Click("Dialog/btnOk");
        // This gives the close a short time to run before the next click.
        run.Wait(0.2f);
    }

    [Fact]
    public void DiceBoardCountsDiceRollsToTheServersSquareAndListsRounds()
    {
        using var run = new GameRun();
        NewRole(run);
        run.Click("MainPage/btnDice");
        run.WaitForPage<DicePage>();
        // daily counters: login gives one die; share (122 id 3) and an ad (122 id 4) one each
        Assert.Equal("Dice: 1", run.Text("DicePage/textDiceNum"));
        Assert.Equal("1/1", run.Text("DicePage/textProc0"));
        run.Click("DicePage/btnShare");
        // RunUntil returns false on timeout; asserting it turns a share that never lands into a
        // failure rather than a stale read.
        Assert.True(run.RunUntil(() => run.Text("DicePage/textDiceNum") == "Dice: 2"));
        Assert.Equal("1/1", run.Text("DicePage/textProc2"));
        run.Click("DicePage/btnWatchAd");
        Assert.True(run.RunUntil(() => run.Text("DicePage/textDiceNum") == "Dice: 3"));
        // The ad row reads 1/3 after one watch, while the share row reads 1/1.
        Assert.Equal("1/3", run.Text("DicePage/textProc3"));

        // squares laid out along x, so that the piece's place names its square
        for (int i = 1; i <= 24; i++) run.Find("DicePage/root/sq" + i).transform.localPosition = new Vector3(i * 100, 0, 0);
        // The piece's local x is compared against square positions below, which only works because
        // of the layout set on the previous line.
        var piece = run.Find("DicePage/qiziParent").transform;
        var role = GameInfo.Stuff.roleData;
        // left is the die count expected after each roll: 2, then 1, then 0.
        for (int left = 2; left >= 0; left--)
        {
            // Snapshot of the round counter and the three currencies before the roll; their
            // differences after the prompt are the reward.
            int round = role.wcArr[1], gold = Items.Coin, chip = Items.SCoin, ticket = Items.Card;
            run.Click("DicePage/btnRoll");   // 123: the server rolls, moves the piece and pays (cache role.wcArr, daily.wcUse)
            var prompt = run.WaitForPage<SinglePromptItemPage>(20);
            int item, num;
            // A higher wcArr[1] means the roll finished a round. wcArr[0] is then reset to 0, the
            // piece is back on start, and the reward comes from WcRoundTable keyed by the new
            // round. For example, round 2 becomes key "3" and the title "Round 3 complete!".
            if (role.wcArr[1] > round)
            {
                var row = Data.WcRoundTable[(round + 1).ToString()];
                item = row.item; num = row.num;
                Assert.Equal("Round " + (round + 1) + " complete!", prompt.textTitle.text);
                Assert.Equal(0, role.wcArr[0]);
                Assert.Equal(run.Find("DicePage/start").transform.localPosition, piece.localPosition);
            }
            else
            {
                // Otherwise the reward comes from the square in wcArr[0]. With squares at i*100
                // along x, square 7 puts the piece at x = 700.
                var row = Data.WcRewardTable[role.wcArr[0].ToString()];
                item = row.item; num = row.num;
                Assert.Equal("Square reward", prompt.textTitle.text);
                Assert.Equal(role.wcArr[0] * 100f, piece.localPosition.x);
            }
            Assert.Equal(num.ToString(), prompt.textNum.text);
            // The baseline is chosen by item id: 11001 compares against gold, 11002 against chip,
            // and any other id against the ticket count.
            Assert.Equal(num, Items.GetItemCount(item) - (item == 11001 ? gold : item == 11002 ? chip : ticket));
            Assert.Equal("Dice: " + left, run.Text("DicePage/textDiceNum"));
            run.Click("SinglePromptItemPage/btnClose");
            run.Wait(1.2f);
        }
        // no dice left: told so, nothing sent
        run.Click("DicePage/btnRoll");
        Assert.Equal("No dice left.", DialogText(run));
        // The daily roll count stays at the three rolls made, so the refused press added none.
        Assert.Equal(3, GameInfo.Stuff.dailyManager.Today.wcUse);
        CloseDialog(run);

        run.Click("DicePage/btnRoundAward");
        run.WaitForPage<DiceRoundAwardPage>();
        // Ten rounds are listed. item2 is the third row, so it reads Round 3; the 8 is that
        // round's configured amount.
        Assert.Equal(10, run.Find("DiceRoundAwardPage/loopLst/content").transform.childCount);
        Assert.Equal("Round 3 reward", run.Text("DiceRoundAwardPage/loopLst/content/item2/textRound"));
        Assert.Equal("8", run.Text("DiceRoundAwardPage/loopLst/content/item2/textNum"));
        run.Click("DiceRoundAwardPage/btnClose");
        run.WaitForPage<DicePage>();
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void LotteryWheelSpinsShowsThePrizeAndShareAddsOneTurnADay()
    {
        using var run = new GameRun();
        NewRole(run);
        // The main page shows the same three turns before the wheel page opens.
        Assert.Equal("3", run.Text("MainPage/textTLTims"));
        run.Click("MainPage/btnZP");
        run.WaitForPage<TurnLotteryPage>();
        Assert.Equal("3", run.Text("TurnLotteryPage/textTimes"));

        // 125: one turn for today's share; a second share is refused
        run.Click("TurnLotteryPage/btnShare");
        Assert.True(run.RunUntil(() => run.Text("TurnLotteryPage/textTimes") == "4"));
        run.Click("TurnLotteryPage/btnShare");
        // The server refuses the second share. That surfaces as NetworkException PI_REWARD_TAKEN
        // in run.Exceptions, which the last assert expects as the only entry.
        Assert.Equal("You have already claimed this reward.", DialogText(run));
        CloseDialog(run);

        // back mid-spin (the prize is in already), the wheel spins again on return
        int items = Items.Coin + Items.SCoin + Items.Card;
        run.Click("TurnLotteryPage/btnTurn");
        Assert.True(run.RunUntil(() => Items.Coin + Items.SCoin + Items.Card > items, 10));
        // Escape leaves the page while the wheel is still turning.
        EngineDriver.PressKey(KeyCode.Escape);
        run.WaitForPage<MainPage>();
        run.Click("MainPage/btnZP");
        run.WaitForPage<TurnLotteryPage>();
        // Four turns minus the spin just made leaves 3.
        Assert.Equal("3", run.Text("TurnLotteryPage/textTimes"));

        // 124 spins until no turn is left: each prize is shown and credited
        for (int left = 2; left >= 0; left--)
        {
            int[] before = { Items.Coin, Items.SCoin, Items.Card };
            run.Click("TurnLotteryPage/btnTurn");
            var prompt = run.WaitForPage<SinglePromptItemPage>(10);
            Assert.Equal("You won", prompt.textTitle.text);
            // k is the prize's currency, found by its displayed name. An unknown name gives -1,
            // and indexing with it on the next line throws.
            int k = Array.FindIndex(new[] { "Gold", "Chip", "Ticket" }, n => n == prompt.textName.text);
            // The number shown on the prompt must equal the credited difference in that currency.
            Assert.Equal(int.Parse(prompt.textNum.text), new[] { Items.Coin, Items.SCoin, Items.Card }[k] - before[k]);
            Assert.Equal(left.ToString(), run.Text("TurnLotteryPage/textTimes"));
            run.Click("SinglePromptItemPage/btnClose");
        }
        run.Click("TurnLotteryPage/btnTurn");
        Assert.Equal("No turns left.", DialogText(run));
        CloseDialog(run);
        run.Click("TurnLotteryPage/btnClose");
        run.WaitForPage<MainPage>();
        // The main page's turn badge is hidden once no turns are left.
        Assert.False(run.Find("MainPage/turnLotteryTimes").activeSelf);
        Assert.Equal(new[] { "NetworkException: PI_REWARD_TAKEN" }, run.Exceptions);
    }

    [Fact]
    public void RankingListPagesToOneHundredWithTopThreeAndMyRankPerTab()
    {
        using var run = new GameRun();
        string name = NewRole(run);
        run.Click("MainPage/btnRank");
        run.WaitForPage<RankingLstPage>();
        var content = run.Find("RankingLstPage/uiList/content").transform;
        // 115 in pages of 20 up to 100 rows: three on top, 97 in the list
        Assert.True(run.RunUntil(() => content.childCount == 97));
        // After one more second the count is checked again, so a page added beyond 100 rows would
        // fail here.
        run.Wait(1);
        Assert.Equal(97, content.childCount);
        Assert.Equal("Robot1", run.Text("RankingLstPage/first/textName"));
        Assert.Equal("120", run.Text("RankingLstPage/first/textWinTimes"));
        Assert.Equal("Robot3", run.Text("RankingLstPage/third/textName"));
        // Ranks 1 to 3 sit in the top slots, so the list's first row is rank 4 and row 96 is rank
        // 100.
        Assert.Equal("4", run.Text("RankingLstPage/uiList/content/item0/textRank"));
        Assert.Equal("100", run.Text("RankingLstPage/uiList/content/item96/textRank"));
        // A fresh role has no wins, so it shows as not ranked.
        Assert.Equal("My rank: not ranked", run.Text("RankingLstPage/textLocalRank"));
        run.Click("RankingLstPage/btnBack");

        // with the most wins this week (test setup /test/win), every tab puts me first
        Call($"{Plat}/test/win?name={name}&num=500");
        // closed and opened again before the list's first page is in: that page is taken once
        run.Get<Button>("MainPage/btnRank").onClick.Invoke();
        run.Get<Button>("RankingLstPage/btnBack").onClick.Invoke();
        run.Get<Button>("MainPage/btnRank").onClick.Invoke();
        run.WaitForPage<RankingLstPage>();
        for (int tab = 0; tab < 3; tab++)
        {
            // Each tab is selected through its Toggle. All three tabs must show the same leader,
            // since the 500 wins fall in this week.
            run.Get<Toggle>("RankingLstPage/tabTitleList" + tab).isOn = true;
            // The "tab n" message names the tab that timed out.
            Assert.True(run.RunUntil(() => run.Find("RankingLstPage/first").activeSelf && content.childCount == 97), "tab " + tab);
            run.Wait(1);
            Assert.Equal(97, content.childCount);
            Assert.Equal(name, run.Text("RankingLstPage/first/textName"));
            Assert.Equal("500", run.Text("RankingLstPage/first/textWinTimes"));
            // Robot1, the leader of the first list, drops to second.
            Assert.Equal("Robot1", run.Text("RankingLstPage/second/textName"));
            Assert.Equal("My rank: 1", run.Text("RankingLstPage/textLocalRank"));
        }
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void TreasureBetNeedsAddressAndTicketsOncePerDrawAndAFullDrawHasAWinner()
    {
        using var run = new GameRun();
        string name = NewRole(run);
        run.Click("MainPage/btnCT");
        run.WaitForPage<CrazyTreasurePage>();
        var now = DateTime.Now;
        // This computes this week's Monday as yyyyMMdd. Sunday is 0, so (0+6)%7 = 6 days back;
        // Wednesday is 3, so 2 days back. The draw label is "No." plus this date and the draw
        // number, which is why only a prefix is checked.
        string sign = now.AddDays(-(((int)now.DayOfWeek + 6) % 7)).ToString("yyyyMMdd");
        Assert.True(run.RunUntil(() => run.Text("CrazyTreasurePage/textCurCTNum").StartsWith("No." + sign)));
        Assert.Equal("Bet", run.Text("CrazyTreasurePage/btnBetText"));

        // no address yet: the bet opens the address form; its checks keep a bad form from being sent (112)
        run.Click("CrazyTreasurePage/btnBet");
        run.WaitForPage<PreExchangeInfoPage>();
        run.Type("PreExchangeInfoPage/firstName", "Ann");
        run.Type("PreExchangeInfoPage/phoneNumber", "12345");
        run.Type("PreExchangeInfoPage/email", "ann@mail");
        run.Click("PreExchangeInfoPage/btnUpdate");
        // Of the first entries, the empty last name and address, the short phone "12345" and the
        // email "ann@mail" each show an error, while "Ann" passes.
        foreach (var f in new[] { "lastName", "phone", "email", "address" })
            Assert.True(run.Find("PreExchangeInfoPage/" + f + "Error").activeSelf, f);
        Assert.False(run.Find("PreExchangeInfoPage/firstNameError").activeSelf);
        run.Type("PreExchangeInfoPage/lastName", "Lee");   // checked again as typed
        Assert.False(run.Find("PreExchangeInfoPage/lastNameError").activeSelf);
        // A ten-digit phone and an email with a dotted domain clear their errors.
        run.Type("PreExchangeInfoPage/phoneNumber", "9123456789");
        run.Type("PreExchangeInfoPage/email", "ann@mail.com");
        run.Type("PreExchangeInfoPage/primaryAddress", "1 Main St");
        run.Click("PreExchangeInfoPage/btnUpdate");
        Assert.Equal("Saved.", DialogText(run));
        Assert.True(run.Find("CrazyTreasurePage").activeSelf);   // under the dialog, the page keeps running
        // The saved phone is now in the role data, so later bets skip the address form.
        Assert.Equal("9123456789", GameInfo.Stuff.roleData.address.phone);
        CloseDialog(run);

        run.Click("CrazyTreasurePage/btnBet");
        // With an address saved, the bet checks tickets, and the role has none.
        Assert.Equal("Not enough tickets.", DialogText(run));
        CloseDialog(run);
        GiveTickets(run, name, 10);
        run.WaitForPage<CrazyTreasurePage>();
        // Substring(3) drops "No.", which leaves the draw id that the record and last-winner
        // labels show after "NO.".
        string issue = run.Text("CrazyTreasurePage/textCurCTNum").Substring(3);
        run.Click("CrazyTreasurePage/btnBet");
        Assert.Equal("Bet 10 tickets on this draw?", DialogText(run));
        run.Click("Dialog/btnOk");   // 128
        Assert.True(run.RunUntil(() => run.Text("CrazyTreasurePage/btnBetText") == "Bet placed"));
        // The bet spent all 10 tickets.
        Assert.Equal(0, Items.Card);
        Assert.Equal("0", run.Text("CrazyTreasurePage/topUntil/textTicket"));   // the top bar follows the role's data
        GiveTickets(run, name, 10);
        // The top bar shows the new count right after the item fetch, without the page being
        // reopened.
        Assert.Equal("10", run.Text("CrazyTreasurePage/topUntil/textTicket"));
        run.Click("CrazyTreasurePage/btnBet");
        // Only one bet per draw is allowed, even with enough tickets.
        Assert.Equal("You have already bet on this draw.", DialogText(run));
        CloseDialog(run);

        // two more players fill the draw; back on the page (127/130/131) the winner of issue shows
        Call(Bettor(10));
        Call(Bettor(10));
        run.Click("CrazyTreasurePage/btnRecords");
        run.WaitForPage<CrazyTreasureRecordPage>();
        Assert.True(run.RunUntil(() => run.Find("CrazyTreasureRecordPage/uiList/content").transform.childCount == 1));
        // Exactly one of the win and lose markers shows, whichever way the draw went.
        bool won = run.Find("CrazyTreasureRecordPage/uiList/content/item0/win").activeSelf;
        Assert.NotEqual(won, run.Find("CrazyTreasureRecordPage/uiList/content/item0/lose").activeSelf);
        Assert.Equal("NO." + issue, run.Text("CrazyTreasureRecordPage/uiList/content/item0/textCTNum"));
        run.Click("CrazyTreasureRecordPage/btnBack");
        run.WaitForPage<CrazyTreasurePage>();
        Assert.True(run.RunUntil(() => run.Text("CrazyTreasurePage/textLastCTNum") == "NO." + issue));
        // The last winner shown is this role exactly when its record row shows a win.
        Assert.Equal(won, run.Text("CrazyTreasurePage/textLastWinner") == name);
        // A new draw is open, so the button reads Bet again.
        Assert.Equal("Bet", run.Text("CrazyTreasurePage/btnBetText"));

        run.Click("CrazyTreasurePage/btnRule");
        run.WaitForPage<RuleInfoPage>();
        Assert.StartsWith("Each bet costs tickets.", run.Text("RuleInfoPage/texRuleInfo"));
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void TreasureUnfilledDrawIsRefundedAfterItsWeekAndTheWeeksLastDrawIsClosed()
    {
        using var run = new GameRun();
        string name = NewRole(run);
        // The 30 tickets cover the one bet here and stay readable after the refund.
        GiveTickets(run, name, 30);
        // The address is saved through 112 directly, so the bet goes straight to the confirm
        // dialog.
        run.Request(112, new Dictionary<string, string> { ["firstName"] = "A", ["lastName"] = "B", ["phone"] = "9000000000",
            ["email"] = "a@b.cd", ["address"] = "x" });
        // The finally resets the clock even when an assert fails, so later tests do not run weeks
        // ahead.
        try
        {
            // a week of its own (the draw's clock moved on by the test setup route /test/clock)
            Call($"{Plat}/test/clock?days=14");
            // The client recomputes the shifted week's Monday the same way, from its own clock
            // plus 14 days.
            var day = DateTime.Now.AddDays(14);
            string sign = day.AddDays(-(((int)day.DayOfWeek + 6) % 7)).ToString("yyyyMMdd");
            run.Click("MainPage/btnCT");
            run.WaitForPage<CrazyTreasurePage>();
            // The first draw of that week ends in 01.
            Assert.True(run.RunUntil(() => run.Text("CrazyTreasurePage/textCurCTNum") == "No." + sign + "01"));
            run.Click("CrazyTreasurePage/btnBet");
            Assert.Equal("Bet 10 tickets on this draw?", DialogText(run));
            run.Click("Dialog/btnOk");
            Assert.True(run.RunUntil(() => run.Text("CrazyTreasurePage/btnBetText") == "Bet placed"));
            // 30 - 10 = 20.
            Assert.Equal(20, Items.Card);

            // a week later the draw is still not full: the record offers the refund (129)
            Call($"{Plat}/test/clock?days=21");
            run.Click("CrazyTreasurePage/btnRecords");
            run.WaitForPage<CrazyTreasureRecordPage>();
            string item = "CrazyTreasureRecordPage/uiList/content/item0";
            var list = run.Find("CrazyTreasureRecordPage/uiList/content").transform;
            // The row must be in and its refund button shown before it is clicked.
            Assert.True(run.RunUntil(() => list.childCount == 1 && run.Find(item + "/btnGet").activeSelf));
            Assert.Equal("Refund", run.Text(item + "/textDEsc"));
            run.Click(item + "/btnGet");
            var prompt = run.WaitForPage<SinglePromptItemPage>();
            Assert.Equal("Refunded", prompt.textTitle.text);
            Assert.Equal("10", prompt.textNum.text);
            // The refund brings the count back to 30.
            Assert.Equal(30, Items.Card);
            // After the refund the row shows its goState4 marker.
            Assert.True(run.Find(item + "/goState4").activeSelf);
            run.Click("SinglePromptItemPage/btnClose");
            run.Click("CrazyTreasureRecordPage/btnBack");

            // three players fill draws 1-9 of the new week: draw 10 is not open to bets
            var bettors = new[] { Bettor(90), Bettor(90), Bettor(90) };
            // i % 3 rotates the three players, so each of draws 1 to 9 gets one bet from each of
            // them: 9 × 3 = 27 calls.
            for (int i = 0; i < 27; i++) Call(bettors[i % 3]);
            // The trip through the records page returns to the treasure page, which then shows the
            // current draw.
            run.Click("CrazyTreasurePage/btnRecords");
            run.WaitForPage<CrazyTreasureRecordPage>();
            run.Click("CrazyTreasureRecordPage/btnBack");
            run.WaitForPage<CrazyTreasurePage>();
            Assert.True(run.RunUntil(() => run.Text("CrazyTreasurePage/textCurCTNum").EndsWith("10")));
            run.Click("CrazyTreasurePage/btnBet");
            Assert.Equal("No more draws this week.", DialogText(run));
            // The refused bet spent nothing; this role did not bet on draws 1 to 9.
            Assert.Equal(30, Items.Card);
        }
        finally
        {
            Call($"{Plat}/test/clock?days=0");
        }
        // This check is reached only when the try block ended without a failure.
        Assert.Empty(run.Exceptions);
    }
}
