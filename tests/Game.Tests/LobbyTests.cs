/*
 * Drives the lobby through GameRun against the local servers, checking on-screen text, GameInfo
 * values and PlayerPrefs. Each test builds a new guest role with NewRole. NewRole taps through the
 * guide one step at a time, checking each step's page and text before the next click, and leaves
 * the main page on top. InviteBy stands in for other players: they register over the HTTP routes
 * and name the test role as their inviter, so the game's next role reply carries unclaimed
 * invites. Each GameRun is held in a using, so when a test ends the engine shuts down and the
 * game's statics are reset.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J11-J20: the lobby as the player runs it, against the servers stand-in
public class LobbyTests
{
    // J18 as a new player meets it: GuideCtr puts GuidePage over the page named by the step (GuideStepTable: talk on
    // MainPage, click the store button, talk on StorePage), each step sent with 126; then the day's announcements
    static string NewRole(GameRun run)
    {
        // The name gets a random six-digit suffix after the prefix, so repeated runs against the
        // same servers do not clash; it is returned for later text checks.
        string name = run.CreateGuestRole("Lb");
        // The guide opens at step 0, and each btnTocher click is followed by a wait for
        // roleData.step to rise before the overlay is read again.
        var guide = run.WaitForPage<GuidePage>();
        Assert.Equal("Welcome! Win battles to collect gold, chips and tickets.", guide.textTalk.text);
        Assert.True(run.Find("MainPage").activeSelf);   // the guide overlays the page
        run.Click("GuidePage/btnTocher");
        // RunUntil steps frames until the reply has raised step to 1 and the guide is back on top;
        // after its default 30 seconds it returns false and the assert fails.
        Assert.True(run.RunUntil(() => GameInfo.Stuff.roleData.step == 1 && run.Top is GuidePage));
        // The guide shows a copy of the store button, carrying Unity's (Clone) suffix, under
        // coloneParent.
        Assert.True(run.Find("GuidePage/coloneParent/btnStore(Clone)").activeSelf);
        // a step whose target is missing leaves the guide usable; the store step shown again keeps the store button's handler
        ((GuidePage)run.Top).step2("MainPage/none");
        ((GuidePage)run.Top).step2("MainPage/btnStore");
        ((GuidePage)run.Top).step2("MainPage/btnStore");
        run.Click("GuidePage/btnTocher");                // the real store button's handler, then 126
        // Step 2 is the talk on StorePage, so the store opened by step 1's click must still be
        // active under the guide.
        Assert.True(run.RunUntil(() => GameInfo.Stuff.roleData.step == 2 && run.Top is GuidePage));
        Assert.True(run.Find("StorePage").activeSelf);
        Assert.Equal("Exchange your tickets for prizes here.", run.Text("GuidePage/textTalk"));
        run.Click("GuidePage/btnTocher");
        // The third click ends the talk steps and hands over to the exchange guide.
        run.WaitForPage<ExchengeGuidePage>();
        run.Click("ExchengeGuidePage/btnClose");
        run.WaitForPage<StorePage>();
        run.Click("StorePage/btnClose");
        run.WaitForPage<AnnounceBoardPage>();            // J12: once a day, when the guide is over
        run.Click("AnnounceBoardPage/btnClose");
        // Closing the board leaves MainPage on top, which is where every test starts from.
        run.WaitForPage<MainPage>();
        return name;
    }

    // another player, on the real routes: platform login, game login, a role, then 116 naming roleId as inviter
    static void InviteBy(string roleId)
    {
        // Each Get blocks on .Result, so the whole invite is finished before the test asks the
        // game for its data.
        using var http = new HttpClient();
        JsonElement Get(string url)
        {
            var j = JsonDocument.Parse(http.GetStringAsync(url).Result).RootElement;
            // A nonzero code fails the test at the route that refused, before its ret is read.
            Assert.Equal(0, j.GetProperty("code").GetInt32());
            return j.GetProperty("ret");
        }
        // A fresh GUID as the platform username makes each call a new inviting player.
        string access = Get("http://127.0.0.1:18080/login?username=" + Guid.NewGuid()).GetProperty("access").GetString();
        // The platform access token is exchanged for a game session cookie, which the next two
        // routes take as sess.
        string sess = Get("http://127.0.0.1:18081/s1/login?access=" + access).GetProperty("cookie").GetProperty("val").GetString();
        Get($"http://127.0.0.1:18081/s1/role/create?name=Inv{new System.Random().Next(100000, 999999)}&icon=1&union=1&sess={sess}");
        // This call is what the game later sees as an unclaimed invite on the role named by uid.
        Get($"http://127.0.0.1:18081/s1/invite/inviteFriend?uid={roleId}&sess={sess}");
    }

    [Fact]
    public void GuideStepsAndTheStoreButtonAfterIt()
    {
        using var run = new GameRun();
        NewRole(run);
        Assert.Equal(4, GameInfo.Stuff.roleData.step);   // 3 steps, then the exchange guide's close
        // the store button no longer carries the guide's handler (no stray 126)
        run.Click("MainPage/btnStore");
        run.WaitForPage<StorePage>();
        // Half a second of frames gives any stray step request time to come back and change step
        // before it is read again.
        run.Wait(0.5f);
        Assert.Equal(4, GameInfo.Stuff.roleData.step);
        // Null here means the store click brought no guide overlay back.
        Assert.Null(run.UI.FindPage<GuidePage>());
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void MainPageValuesAndRewardedVideoUntilNoneLeft()
    {
        using var run = new GameRun();
        string name = NewRole(run);
        Assert.Equal(name, run.Text("MainPage/texPlayerName"));
        Assert.Equal("Red Dragons", run.Text("MainPage/unionName"));
        Assert.Equal("1000", run.Text("MainPage/textGoldNum"));
        Assert.Equal("5", run.Text("MainPage/texAdTimes"));
        Assert.Equal("+200", run.Text("MainPage/texAdGold"));
        Assert.Equal("1", run.Text("MainPage/textDiceTims"));   // WcNumsTable login row
        Assert.Equal("3", run.Text("MainPage/textTLTims"));     // lottery turns (item 11004)

        // J14: 111 on the day's first ad, the ad, 109; the reply's data refreshes the main page
        for (int left = 4; left >= 0; left--)
        {
            // left counts the ads still remaining after each watch, 4 down to 0 over five watches,
            // matching the 5 shown before the first.
            run.Click("MainPage/btnPlayAd");
            var ad = run.WaitForPage<ADWatchPage>();
            Assert.Equal("+200", ad.textReward.text);
            Assert.Equal(left > 0 ? left.ToString() : "No ads left today", ad.textTimes.text);
            // Gold starts at 1000 and each watch adds 200, so the total is 2000 - 200 * left: 1200
            // after the first watch (left = 4) and 2000 after the fifth.
            Assert.Equal((2000 - 200 * left).ToString(), run.Text("MainPage/textGoldNum"));
            run.Click("ADWatchPage/btnClose");
            run.WaitForPage<MainPage>();
        }
        Assert.Equal("No ads left today", run.Text("MainPage/texAdGold"));
        // With no ads left, the counter badge is hidden.
        Assert.False(run.Find("MainPage/imgAdTimes").activeSelf);
        run.Click("MainPage/btnPlayAd");                           // none left: the page alone, no reward
        Assert.Equal("No ads left today", run.WaitForPage<ADWatchPage>().textTimes.text);
        // Coin stays at 2000, so opening the page a sixth time gave nothing.
        Assert.Equal(2000, GameInfo.Stuff.itemManager.Coin);
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void AnnouncementsOnceADayAndFromSettings()
    {
        string data;
        // The first run is disposed at the end of this block, resetting the engine and statics
        // before the second run reuses the same data folder and its PlayerPrefs.
        using (var run = new GameRun())
        {
            NewRole(run);
            data = run.DataPath;
        }
        using var again = new GameRun(data);                     // auto-login the same day: no board
        again.WaitForPage<MainPage>();
        // A second of frames gives the board time to appear if it were going to, before MainPage
        // is checked to still be on top.
        again.Wait(1);
        Assert.IsType<MainPage>(again.Top);
        again.Click("MainPage/btnSetting");
        again.WaitForPage<SettingPage>();
        again.Click("SettingPage/btnAnnouce");
        Assert.Equal("Welcome\nWelcome to the test servers.", again.WaitForPage<AnnounceBoardPage>().textContent.text);
        again.Click("AnnounceBoardPage/btnClose");
        again.WaitForPage<SettingPage>();
    }

    [Fact]
    public void InviteGiftsInvitePageAndChipsToTickets()
    {
        using var run = new GameRun();
        NewRole(run);
        string id = GameInfo.Stuff.roleData._id;

        // J13: any reply with the role's data shows the claim (117) for the invites not yet claimed
        InviteBy(id);
        // Request runs frames until the reply is in, after which the claim dialog is expected on
        // top.
        run.Request(104);
        Assert.Equal("1 friend(s) joined! You got 10 chips.", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<MainPage>();
        // The 10 chips from the first invite.
        Assert.Equal("10", run.Text("MainPage/textChipNum"));
        // Four more invites make five in all, and one claim covers all four: 80 chips and 5
        // tickets.
        for (int i = 0; i < 4; i++) InviteBy(id);
        run.Request(104);
        Assert.Equal("4 friend(s) joined! You got 80 chips and 5 tickets.", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<MainPage>();

        // J19: invite page at the last tier, sharing the own id
        run.Click("MainPage/btnInvite");
        run.WaitForPage<InvitePage>();
        // At five invites every tier is claimed, so the bar is full; chips total 90, from 10 plus
        // 80.
        Assert.Equal("Friends invited: 5, all rewards claimed", run.Text("InvitePage/textInviteNum"));
        Assert.Equal(1f, run.Get<Image>("InvitePage/imgProc").fillAmount);
        Assert.Equal("x95", run.Text("InvitePage/textLBNum"));
        Assert.Equal("x35", run.Text("InvitePage/textProcNum4"));
        Assert.Equal("90", run.Text("InvitePage/topUtil/textChip"));
        run.Click("InvitePage/btnInviteFriend");
        // The shared text ends with the role's own id, then the game's name line.
        Assert.EndsWith(id + "\nLudo", SystemShare.LastShared);

        // chips to tickets: nothing picked is refused, then 2 chips (+ + + -) for 20 tickets (132)
        run.Click("InvitePage/btnChip2Ticket");
        run.WaitForPage<ChipToTicketPage>();
        Assert.Equal("x 90", run.Text("ChipToTicketPage/textChipNum"));
        // Pressing less with nothing picked leaves the count at zero, which btnExchange refuses.
        run.Click("ChipToTicketPage/btnLess");
        run.Click("ChipToTicketPage/btnExchange");
        Assert.Equal("Choose how many chips to exchange.", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<ChipToTicketPage>();
        // Three adds and one less leave 2 chips picked, at 10 tickets per chip, so 20 tickets.
        foreach (var b in new[] { "btnAdd", "btnAdd", "btnAdd", "btnLess" }) run.Click("ChipToTicketPage/" + b);
        Assert.Equal("2 / 90", run.Text("ChipToTicketPage/textExchangeNum"));
        Assert.Equal("20", run.Text("ChipToTicketPage/textTicketNum"));
        run.Click("ChipToTicketPage/btnExchange");
        var prompt = run.WaitForPage<SinglePromptItemPage>();     // J20: Util.SinglePromptItem
        Assert.Equal(new[] { "Exchange complete", "Ticket", "20" }, new[] { prompt.textTitle.text, prompt.textName.text, prompt.textNum.text });
        run.Click("SinglePromptItemPage/btnClose");
        run.WaitForPage<ChipToTicketPage>();
        // 90 chips minus the 2 exchanged.
        Assert.Equal("x 88", run.Text("ChipToTicketPage/textChipNum"));
        // 25 matches the 5 invite tickets plus the 20 just exchanged.
        Assert.Equal(25, GameInfo.Stuff.itemManager.Card);
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void FacebookBindRewardPopup()
    {
        // A new value per run makes a fresh user; the finally clears it, so it does not leak into
        // the next test even when an assert fails.
        Environment.SetEnvironmentVariable("FB_TEST_USER", "fb" + Guid.NewGuid().ToString("N"));
        try
        {
            using var run = new GameRun();
            NewRole(run);
            run.Click("MainPage/btnSetting");
            run.WaitForPage<SettingPage>();
            run.Click("SettingPage/btnFBLogin");
            // Binding completes over later frames, so frames run until the bind flag turns on.
            Assert.True(run.RunUntil(() => BindService.IsAlreadyBindFB));
            run.Click("SettingPage/btnClose");                    // back on the main page: 108 and its popup
            Assert.Equal("Facebook linked! Your reward has been added.", run.WaitForPage<Dialog>().textInfo.text);
            run.Click("Dialog/btnOk");
            run.WaitForPage<MainPage>();
            // The bind reward takes gold from the starting 1000 to 2000.
            Assert.Equal("2000", run.Text("MainPage/textGoldNum"));
            Assert.Equal(1, GameInfo.Stuff.roleData.bindAward);
        }
        finally { Environment.SetEnvironmentVariable("FB_TEST_USER", null); }
    }

    [Fact]
    public void ShareLinksTicketRulesAndQuitDialog()
    {
        using var run = new GameRun();
        NewRole(run);
        var urls = new List<string>();
        // OpenURL calls are seen only through their log line, so the handler keeps the text after
        // the 9-character "OpenURL: " prefix.
        Application.LogCallback onLog = (c, s, t) => { if (c.StartsWith("OpenURL: ")) urls.Add(c.Substring(9)); };
        Application.logMessageReceived += onLog;
        run.Click("MainPage/btnShare");
        Assert.Equal("Ludo\nCome and play ludo with me!\nLudo", SystemShare.LastShared);
        run.Click("MainPage/btnDianZan");
        run.Click("MainPage/btnFBLink");
        // Unhooked before the assert, so later log lines do not reach the list.
        Application.logMessageReceived -= onLog;
        Assert.Equal(new[] { "http://game.example/like", "http://game.example/fans" }, urls);

        run.Click("MainPage/btnTicketInfo");                      // J20: RuleInfoPage by key
        Assert.StartsWith("Tickets are won", run.WaitForPage<RuleInfoPage>().texRuleInfo.text);
        run.Click("RuleInfoPage/btnClose");
        run.WaitForPage<MainPage>();

        EngineDriver.PressKey(KeyCode.Escape);                    // quit dialog: cancel plays on, OK ends the player
        Assert.Equal("Quit the game?", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnCancel");
        run.WaitForPage<MainPage>();
        // Cancel must not have requested a quit.
        Assert.False(EngineDriver.QuitRequested);
        run.Click("MainPage/btnQuit");
        run.WaitForPage<Dialog>();
        run.Click("Dialog/btnOk");
        // OK requests the quit over later frames, hence the wait.
        Assert.True(run.RunUntil(() => EngineDriver.QuitRequested, 5));
    }

    [Fact]
    public void ProfileAndEditKeepsOrChangesNameIconUnion()
    {
        using var run = new GameRun();
        string name = NewRole(run);
        run.Click("MainPage/btnHead");
        run.WaitForPage<RoleInfoPage>();
        // A new role has played no match, and its win rate shows 100%.
        Assert.Equal(new[] { name, "0", "100%", "Red Dragons" }, new[] { run.Text("RoleInfoPage/texPlayerName"),
            run.Text("RoleInfoPage/textTotalMatch"), run.Text("RoleInfoPage/textWinRate"), run.Text("RoleInfoPage/unionName") });
        run.Click("RoleInfoPage/btnEditor");
        run.WaitForPage<RoleInfoEditPage>();
        // the union list selects the role's own union (id 1, the first row); OK untouched keeps it (105)
        Assert.True(run.Find("RoleInfoEditPage/goSelectUnion/unionList/content/item0/select").activeSelf);
        Assert.False(run.Find("RoleInfoEditPage/goSelectUnion/unionList/content/item1/select").activeSelf);
        run.Click("RoleInfoEditPage/btnOk");
        run.WaitForPage<RoleInfoPage>();
        // Union stays 1 after OK with nothing changed.
        Assert.Equal(1, GameInfo.Stuff.roleData.union);

        run.Click("RoleInfoPage/btnEditor");
        run.WaitForPage<RoleInfoEditPage>();
        // One character is below the 2-character minimum, so OK stops with the length dialog and
        // stays on the edit page.
        run.Type("RoleInfoEditPage/namInput", "x");
        run.Click("RoleInfoEditPage/btnOk");
        Assert.Equal("The name must be 2 to 16 characters long.", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<RoleInfoEditPage>();
        run.Type("RoleInfoEditPage/namInput", name + "b");
        // item4, the fifth icon in the list, is stored as icon "5", as checked below.
        run.Click("RoleInfoEditPage/uiList/content/item4/btnClick");
        run.Click("RoleInfoEditPage/btnSelectUnion");
        // item2, the third union, is Gold Eagles.
        run.Click("RoleInfoEditPage/goSelectUnion/unionList/content/item2/btnClick");
        run.Click("RoleInfoEditPage/btnOk");
        run.WaitForPage<RoleInfoPage>();
        Assert.Equal(name + "b", run.Text("RoleInfoPage/texPlayerName"));
        Assert.Equal("Gold Eagles", run.Text("RoleInfoPage/unionName"));
        Assert.Equal("5", GameInfo.Stuff.roleData.icon);
        run.Click("RoleInfoPage/btnOk");
        run.WaitForPage<MainPage>();
        Assert.Equal(name + "b", run.Text("MainPage/texPlayerName"));
        Assert.Equal("Gold Eagles", run.Text("MainPage/unionName"));
        Assert.Empty(run.Exceptions);
    }

    [Fact]
    public void SettingsSoundMusicLanguageVersionAndRules()
    {
        using var run = new GameRun();
        NewRole(run);
        run.Click("MainPage/btnSetting");
        run.WaitForPage<SettingPage>();
        Assert.Equal("UID:" + GameInfo.Stuff.roleData._id, run.Text("SettingPage/textUID"));
        Assert.Equal("v1.1.1", run.Text("SettingPage/textVersion"));   // the remote config's static data version
        run.Get<Toggle>("SettingPage/toggleSE").isOn = true;      // on = sound off
        run.Get<Toggle>("SettingPage/toggleMusic").isOn = true;
        run.Get<Toggle>("SettingPage/toggleMusic").isOn = false;
        // Turning the SE toggle on saves "off"; music turned on and then off again saves "on", so
        // the source volumes are 0 and 1.
        Assert.Equal(new[] { "off", "on" }, new[] { PlayerPrefs.GetString("seSetting"), PlayerPrefs.GetString("musicSetting") });
        Assert.Equal(0f, VideoMgr.Stuff.m_se_source.volume);
        Assert.Equal(1f, VideoMgr.Stuff.m_music_source.volume);

        run.Get<Dropdown>("SettingPage/dropDownLeague").value = 1;   // language: LocalizationText follows
        Assert.Equal("zh-Hans", PlayerPrefs.GetString("Language"));
        // Texts already open switch to the new language without reopening the page.
        Assert.Equal("绑定Facebook", run.Text("SettingPage/fbBind"));
        Assert.Equal("简体中文", run.Get<Dropdown>("SettingPage/dropDownLeague").captionText.text);

        string url = null;
        Application.LogCallback onLog = (c, s, t) => { if (c.StartsWith("OpenURL: ")) url = c.Substring(9); };
        Application.logMessageReceived += onLog;
        run.Click("SettingPage/btnPrivacy");
        Application.logMessageReceived -= onLog;
        Assert.Equal("http://game.example/privacy", url);

        run.Click("SettingPage/btnRules");                        // J20: RuleInfoNewPage
        run.WaitForPage<RuleInfoNewPage>();
        // The rules text follows the chosen language.
        Assert.StartsWith("掷出6", run.Text("RuleInfoNewPage/textRule"));
        run.Click("RuleInfoNewPage/btnClose");
        run.WaitForPage<SettingPage>();
        run.Click("SettingPage/btnClose");
        run.WaitForPage<MainPage>();
        // After settings close, the main page's union name is in the new language too.
        Assert.Equal("赤龙", run.Text("MainPage/unionName"));
        run.Click("MainPage/btnSetting");                          // reopened: the saved state shows
        run.WaitForPage<SettingPage>();
        // Reopened, the toggles and the dropdown read back what was saved.
        Assert.True(run.Get<Toggle>("SettingPage/toggleSE").isOn);
        Assert.False(run.Get<Toggle>("SettingPage/toggleMusic").isOn);
        Assert.Equal(1, run.Get<Dropdown>("SettingPage/dropDownLeague").value);
        Assert.Empty(run.Exceptions);
    }
}
