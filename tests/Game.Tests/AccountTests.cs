using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Account jobs J2-J10: second start, Facebook sign-in, auto-login, closed button, developer mode, environment,
// role creation checks, logout, bind and unbind; the game as the player runs it, against the servers stand-in
public class AccountTests
{
    static string Unique(string p) => p + Guid.NewGuid().ToString("N").Substring(0, 8);

    // from RoleCreatPage: name, create, through the guide's two steps to the main page
    static void CreateRole(GameRun run, string name)
    {
        run.Type("RoleCreatPage/namInput", name);
        run.Click("RoleCreatPage/btnContinue");
        run.TapThroughGuide();
        run.WaitForPage<MainPage>();
    }

    static void WithFbUser(string user, Action body)
    {
        Environment.SetEnvironmentVariable("FB_TEST_USER", user);
        try { body(); }
        finally { Environment.SetEnvironmentVariable("FB_TEST_USER", null); }
    }

    [Fact]
    public void GuestSecondStartLogsInAutomaticallyWithTheSameRole()
    {
        using var first = new GameRun();
        first.WaitForPage<LoginPage>();
        first.Click("LoginPage/loginButtonGroup/btnGusetLogin");
        first.WaitForPage<RoleCreatPage>();
        CreateRole(first, Unique("Gs"));
        string guestId = PlayerPrefs.GetString("guestId"), roleId = GameInfo.Stuff.roleData._id;
        first.Shutdown();

        // J2/J4: the kept branch and work flag log in again without a tap, on the kept guest id
        using var second = new GameRun(first.DataPath);
        Assert.True(second.RunUntil(() => second.UI.FindPage<MainPage>() != null && GameInfo.Stuff.roleData != null));
        Assert.Equal(roleId, GameInfo.Stuff.roleData._id);
        Assert.Equal(guestId, PlayerPrefs.GetString("guestId"));
        Assert.False(second.Find("LoginPage/loginButtonGroup").activeSelf);
        Assert.Equal("guest", AutoLoginManager.Stuff.Branch);
        Assert.Empty(second.Exceptions);
    }

    [Fact]
    public void FacebookLoginTakesItsPictureAndAFailedAutoLoginShowsTheButtons()
    {
        string user = Unique("fba"), dataPath = null, roleId = null;
        WithFbUser(user, () =>
        {
            using var run = new GameRun();
            dataPath = run.DataPath;
            run.WaitForPage<LoginPage>();
            run.Click("LoginPage/loginButtonGroup/btnFbLogin");
            run.WaitForPage<RoleCreatPage>();
            Assert.Equal("fb", LoginInfo.Stuff.logindBranchInfo[0].branch);
            Assert.True(BindService.IsAlreadyBindFB);          // an account made by Facebook is bound to it
            run.Type("RoleCreatPage/namInput", Unique("Fb"));
            run.Click("RoleCreatPage/btnContinue");
            Assert.Equal("Use your Facebook picture as your head icon?", run.WaitForPage<Dialog>().textInfo.text);
            run.Click("Dialog/btnOk");
            run.WaitForPage<GuidePage>();
            Assert.Equal("http://127.0.0.1:18080/files/fbpic-" + user + ".png", Util.decodeUrl(GameInfo.Stuff.roleData.Icon));
            roleId = GameInfo.Stuff.roleData._id;
            Assert.Empty(run.Exceptions);
        });

        // J4: the sign-in is cancelled on the next start: the catch shows the buttons again and forgets the branch
        WithFbUser("cancel", () =>
        {
            using var run = new GameRun(dataPath);
            Assert.Equal("Exception: fb login fail: ", run.WaitForPage<Dialog>().textInfo.text);
            Assert.True(run.Find("LoginPage/loginButtonGroup").activeSelf);
            Assert.Equal("", AutoLoginManager.Stuff.Branch);
            Assert.False(AutoLoginManager.Stuff.Work);
        });

        // J3: the servers stand-in maps the same token to the same account, from a new data folder too
        WithFbUser(user, () =>
        {
            using var run = new GameRun();
            run.WaitForPage<LoginPage>();
            run.Click("LoginPage/loginButtonGroup/btnFbLogin");
            Assert.True(run.RunUntil(() => run.UI.FindPage<MainPage>() != null && GameInfo.Stuff.roleData != null));
            Assert.Equal(roleId, GameInfo.Stuff.roleData._id);
            // the picture chosen at role creation (the servers stand-in's 1x1 PNG) is the main page's head icon
            Assert.True(run.RunUntil(() => run.Get<Image>("MainPage/headIcon").sprite?.texture.width == 1));
        });
    }

    [Fact]
    public void ClosedButtonDeveloperTapsAndEnvironmentChoice()
    {
        using var run = new GameRun();
        var page = run.WaitForPage<LoginPage>();
        Assert.True(run.RunUntil(() => run.Find("LoginPage/loginButtonGroup").activeSelf, 10));

        // J5
        run.Click("LoginPage/loginButtonGroup/btnSolroriaLogin");
        Assert.Equal("closed", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<LoginPage>();

        // J6: a gap over 0.5 s starts the count again; the tenth quick tap toggles the mode and the dashboard
        for (int i = 0; i < 5; i++) run.Click("LoginPage/btnDeveloper");
        run.Wait(0.6f);
        for (int i = 0; i < 9; i++) run.Click("LoginPage/btnDeveloper");
        Assert.False(GameStatus.Stuff.developer);
        run.Click("LoginPage/btnDeveloper");
        Assert.True(GameStatus.Stuff.developer);
        Assert.Equal("Now in developer mode", run.WaitForPage<Dialog>().textInfo.text);
        run.Click("Dialog/btnOk");
        run.WaitForPage<LoginPage>();
        Assert.True(run.Find("DashboardFloating").activeSelf);

        // J7: the dashboard offers the listed environments; an unlisted name is refused
        var drop = run.Get<Dropdown>("DashboardFloating/dropEntrace");
        Assert.Equal(new[] { "production", "test" }, drop.options.ConvertAll(o => o.text).ToArray());
        Assert.ThrowsAny<Exception>(() => EntraceManager.Entrace = "staging");
        drop.value = 1;
        Assert.Equal("http://localhost:18080", EntraceManager.GetConfigOfCurrentEntrace("platform"));
        for (int i = 0; i < 10; i++) run.Click("LoginPage/btnDeveloper");
        run.WaitForPage<Dialog>();
        Assert.False(run.Find("DashboardFloating").activeSelf);
        run.Shutdown();

        // the saved choice comes back on the next start, and logging in goes through its platform address
        using var next = new GameRun(run.DataPath);
        next.WaitForPage<LoginPage>();
        Assert.Equal("test", EntraceManager.Entrace);
        Assert.True(next.RunUntil(() => next.Find("LoginPage/loginButtonGroup").activeSelf, 10));
        next.Click("LoginPage/loginButtonGroup/btnGusetLogin");
        next.WaitForPage<RoleCreatPage>();
        Assert.Empty(next.Exceptions);
    }

    [Fact]
    public void RoleCreationChecksNameAndKeepsHeadIconAndUnion()
    {
        using var run = new GameRun();
        run.WaitForPage<LoginPage>();
        run.Click("LoginPage/loginButtonGroup/btnGusetLogin");
        run.WaitForPage<RoleCreatPage>();
        const string length = "The name must be 2 to 16 characters long.", illegal = "The name contains characters or words that are not allowed.";
        foreach (var (name, text) in new[] { ("", length), ("A", length), ("Abcdefghijklmnopq", length), ("Bad<name>", illegal), ("xxfuckxx", illegal) })
        {
            run.Type("RoleCreatPage/namInput", name);
            run.Click("RoleCreatPage/btnContinue");
            Assert.Equal(text, run.WaitForPage<Dialog>().textInfo.text);
            run.Click("Dialog/btnOk");
            run.WaitForPage<RoleCreatPage>();
        }
        run.Click("RoleCreatPage/uiList/content/item4/btnClick");
        Assert.False(run.Find("RoleCreatPage/goSelectUnion").activeSelf);   // the union list shows on its button
        run.Click("RoleCreatPage/btnSelectUnion");
        run.Click("RoleCreatPage/goSelectUnion/unionList/content/item2/btnClick");
        Assert.Equal("Gold Eagles", run.Text("RoleCreatPage/unionName"));
        string name16 = Unique("Rc123456");
        CreateRole(run, name16);
        Assert.Equal(16, name16.Length);
        Assert.Equal(name16, GameInfo.Stuff.roleData.name);
        Assert.Equal("5", GameInfo.Stuff.roleData.Icon);
        Assert.Equal("photo_005", run.Get<Image>("MainPage/headIcon").sprite.name);
        Assert.Equal(StaticData.Stuff.AllianceTable.RowList[2].id, GameInfo.Stuff.roleData.union);
        Assert.Empty(run.Exceptions);
    }

    static void OpenSettings(GameRun run)
    {
        Assert.True(run.RunUntil(() => run.Top is MainPage));
        run.Click("MainPage/btnSetting");
        run.WaitForPage<SettingPage>();
    }

    static void Logout(GameRun run)
    {
        run.Click("SettingPage/btnQuitGame");
        Assert.Equal("Log out", run.WaitForPage<Dialog>().textCancel.text);
        run.Click("Dialog/btnCancel");                  // the dialog is reversed: the left button confirms
        run.WaitForPage<LoginPage>();
        Assert.True(run.RunUntil(() => run.Find("LoginPage/loginButtonGroup").activeSelf, 10));
    }

    [Fact]
    public void BindInSettingsLogoutFacebookLoginThenUnbindInProfile()
    {
        WithFbUser(Unique("fbb"), () =>
        {
            using var run = new GameRun();
            run.WaitForPage<LoginPage>();
            run.Click("LoginPage/loginButtonGroup/btnGusetLogin");
            run.WaitForPage<RoleCreatPage>();
            CreateRole(run, Unique("Bd"));
            string roleId = GameInfo.Stuff.roleData._id;

            // J10: bind from settings
            OpenSettings(run);
            Assert.Equal("Link Facebook", run.Text("SettingPage/fbBind"));
            run.Click("SettingPage/btnFBLogin");
            Assert.True(run.RunUntil(() => run.Text("SettingPage/fbBind") == "Unlink Facebook"));
            Assert.False(run.Find("SettingPage/btnFBLogin").activeSelf);

            // J9: logout cleans login and game data; a Facebook login then uses the fb branch, reaching the bound role
            Logout(run);
            Assert.Empty(LoginInfo.Stuff.logindBranchInfo);
            Assert.Null(LoginInfo.Stuff.bindInfoList);
            Assert.Null(GameInfo.Stuff.roleData);
            Assert.Null(GameInfo.Stuff.userGameServerInfo);
            run.Click("LoginPage/loginButtonGroup/btnFbLogin");
            Assert.True(run.RunUntil(() => run.Top is MainPage && GameInfo.Stuff.roleData != null));
            Assert.Equal(roleId, GameInfo.Stuff.roleData._id);
            Assert.Equal(new[] { "fb" }, LoginInfo.Stuff.logindBranchInfo.ConvertAll(b => b.branch).ToArray());
            run.WaitForPage<Dialog>();                                  // the Facebook-bind reward (108)
            run.Click("Dialog/btnOk");

            // J10: unbind from the profile edit page; settings then shows what the server holds
            run.Click("MainPage/btnHead");
            run.WaitForPage<RoleInfoPage>();
            run.Click("RoleInfoPage/btnEditor");
            run.WaitForPage<RoleInfoEditPage>();
            run.Click("RoleInfoEditPage/btnFB");
            Assert.True(run.RunUntil(() => !BindService.IsAlreadyBindFB));
            run.Click("RoleInfoEditPage/btnBack");
            run.Click("RoleInfoPage/btnClose");
            OpenSettings(run);
            Assert.Equal("Link Facebook", run.Text("SettingPage/fbBind"));
            Assert.True(run.Find("SettingPage/btnFBLogin").activeSelf);

            // J6 on settings: ten quick taps on the version; the login page then shows the dashboard
            var settings = (SettingPage)run.Top;
            for (int i = 0; i < 10; i++) run.Click("SettingPage/textVersion");
            Assert.Equal("Now in developer mode", run.WaitForPage<Dialog>().textInfo.text);
            run.Click("Dialog/btnOk");
            run.WaitForPage<SettingPage>();

            // the server no longer maps the Facebook user to this account
            Logout(run);
            Assert.True(run.Find("DashboardFloating").activeSelf);
            run.Click("LoginPage/loginButtonGroup/btnFbLogin");
            run.WaitForPage<RoleCreatPage>();
            Assert.Empty(run.Exceptions);
        });
    }
}
