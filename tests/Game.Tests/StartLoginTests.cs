using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J1 start, J2 guest login, J8 role creation (and J11's basics): the game as the player runs it, against the servers stand-in
public class StartLoginTests
{
    [Fact]
    public void GuestStartsLogsInCreatesRoleAndReachesMainPage()
    {
        using var run = new GameRun();

        // J1: LoadingPage hands over to LoginPage, which shows its buttons
        run.WaitForPage<LoginPage>();
        Assert.True(run.RunUntil(() => run.Find("LoginPage/loginButtonGroup").activeSelf, 10));
        Assert.True(run.Find("LoginPage/loginButtonGroup/btnGusetLogin").activeInHierarchy);
        Assert.True(run.Find("LoginPage/loginButtonGroup/btnFbLogin").activeInHierarchy);
        Assert.True(run.Find("LoginPage/loginButtonGroup/btnSolroriaLogin").activeInHierarchy);
        Assert.Equal(1f, run.Get<Slider>("LoadingPage/loadingProc").value);

        // J2: a new guest id is made and kept; no role yet -> RoleCreatPage
        run.Click("LoginPage/loginButtonGroup/btnGusetLogin");
        run.WaitForPage<RoleCreatPage>();
        Assert.True(Guid.TryParse(PlayerPrefs.GetString("guestId"), out _));
        Assert.Equal("guest", AutoLoginManager.Stuff.Branch);
        Assert.Equal("guest", LoginInfo.Stuff.logindBranchInfo[0].branch);
        Assert.Equal("http://127.0.0.1:18081/s1", LoginInfo.Stuff.gameServerInfoDic["1"].remote + "/s1");
        Assert.NotEmpty(LoginInfo.Stuff.announcesLst);
        Assert.NotNull(LoginInfo.Stuff.bindInfoList);
        Assert.Empty(GameInfo.Stuff.userGameServerInfo.roles);

        // J8: type a name, create (101), then the main page shows it with the server's gold/chip/ticket
        // (server.js START_ITEMS: 1000 gold, 0 chip, 0 ticket); a new role gets the guide page over the main page
        string name = "Tester" + new System.Random().Next(1000, 9999);
        run.Type("RoleCreatPage/namInput", name);
        run.Click("RoleCreatPage/btnContinue");
        Assert.True(run.RunUntil(() => run.UI.FindPage<MainPage>() != null, 30));
        Assert.True(run.RunUntil(() => run.Text("MainPage/texPlayerName") == name, 10));
        Assert.Equal("1000", run.Text("MainPage/textGoldNum"));
        Assert.Equal("0", run.Text("MainPage/textChipNum"));
        Assert.Equal("0", run.Text("MainPage/textTicketNum"));
        Assert.Equal(name, GameInfo.Stuff.roleData.name);
        Assert.Empty(run.Exceptions);
    }
}
