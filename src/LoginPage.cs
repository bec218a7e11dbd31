/*
 * Runs the login screen. On activation it starts music and, depending on manifest flags, loads
 * remote configuration and remote static data behind a blocking floating panel. It then either
 * shows the login buttons or replays the last saved login branch automatically. A login goes
 * through LoginService with a Facebook token supplier, points GameNetwork at the game server keyed
 * "1" and logs into it, saves the branch, then opens role creation or enters the main page with
 * the first role. Ten quick taps on the developer button toggle developer mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomLitJson;

public class LoginPage : Page
{
    public Button btnFbLogin;
    public Button btnSolroriaLogin;
    public Button btnGusetLogin;
    public GameObject loginButtonGroup;

    private void Start()
    {
        btnFbLogin.onClick.AddListener(onFbLoginClick);
        btnSolroriaLogin.onClick.AddListener(onSolroriaLoginClick);
        btnGusetLogin.onClick.AddListener(onGuestLoginCllick);
    }

    protected override void OnActive()
    {
        InitAsync();
    }

    private async void InitAsync()
    {
        Debug.Log(Application.persistentDataPath);
        
        if(GameStatus.Stuff.developer)
        {
            StuffObject<UIEngine>.Stuff.ShowFloating<DashboardFloating>();
        }
        VideoMgr.Stuff.PlayMusic("mainBGM");
        // The buttons stay hidden until the setup below finishes, so no login can start before
        // remote data is in place.
        loginButtonGroup.gameObject.SetActive(false);
        NetworkBlockFloating networkBlockFloating = StuffObject<UIEngine>.Stuff.ShowFloating<NetworkBlockFloating>();
        
        // Manifest values are compared as exact strings; any value other than "true" skips the
        // step.
        if(GameManifestManager.Get("useRemoteConf","false") == "true"){
            await RemoteConfManager.Stuff.LoadRemoteConfAsync();
        }
        if(GameManifestManager.Get("useRemoteStaticData","false") == "true"){
            // The size shown is read from RemoteConfManager's Conf, which the step above fills
            // when useRemoteConf is true.
            JsonData staticDataSize = RemoteConfManager.Stuff.Conf["staticDataSize"];
            networkBlockFloating.Set(string.Format("Load Data({0})...",staticDataSize));
            await RemoteStaticDataLoader.LoadAsync();
            networkBlockFloating.Set(null);
        }

        StuffObject<UIEngine>.Stuff.HideFlaoting<NetworkBlockFloating>();
        

        var branch = AutoLoginManager.Stuff.Branch;
        var work = AutoLoginManager.Stuff.Work;
        // Automatic login runs only when a branch is saved and Work is set. On failure, the saved
        // branch is cleared, the buttons come back and the exception is rethrown.
        if (branch == "" || !work)
        {
            loginButtonGroup.gameObject.SetActive(true);
        }
        else
        {
            try
            {
                // Work is cleared before the attempt, so a login that fails or never returns
                // leaves auto login off for the next activation.
                AutoLoginManager.Stuff.Work = false;
                if (branch == "fb")
                {
                    await Login("fb");
                }
                else if (branch == "guest")
                {
                    await Login("guest");
                }
            }
            catch
            {
                AutoLoginManager.Stuff.Branch = "";
                loginButtonGroup.gameObject.SetActive(true);
                throw;
            }
        }
    }

    private async Task Login(string branch)
    {
        // The token supplier is handed to LoginService before Login is called.
        LoginService.GetThirdLoginAccessTokenAsync = GetThirdLoginAccessTokenAsync;
        await LoginService.Login(branch);

        GameServerInfo gameServerInfo = LoginInfo.Stuff.gameServerInfoDic["1"];
        // The game server is always the entry keyed "1", with "/s1" appended to its remote
        // address.
        GameNetwork.GameServerUrl = gameServerInfo.remote + "/s1";
        GameInfo.Stuff.loginedGameServerInfo = gameServerInfo;

        // Logs into the game server with the access value of the last entry in logindBranchInfo.
        UserGameServerInfo userGameServerInfo = await RequestLoginGameServerAsync(LoginInfo.Stuff.logindBranchInfo[LoginInfo.Stuff.logindBranchInfo.Count - 1].info.access);
        GameInfo.Stuff.userGameServerInfo = userGameServerInfo;

        // Saved only after the game server login succeeds, so a failed attempt leaves the
        // previously stored branch in place.
        AutoLoginManager.Stuff.Branch = branch;

        // An empty role list leads to role creation; otherwise the first role in the list is
        // entered.
        if (GameInfo.Stuff.userGameServerInfo.roles.Count <= 0)
        {
            //入职
            StuffObject<UIEngine>.Stuff.Forward<RoleCreatPage>();
        }
        else
        {
            GameService.GotoMainPageWithRole(GameInfo.Stuff.userGameServerInfo.roles[0]);
        }
    }

    /// <summary>
    /// Ignores branch: it always initializes and logs in through the Facebook SDK, and any
    /// non-success status throws with the SDK's error text.
    /// </summary>
    private async Task<string> GetThirdLoginAccessTokenAsync(string branch)
    {
        await FacebookService.InitFBAsync();
        FBLiginResult result = await FacebookService.LoginFBAsync();
        if (result.status != ResultStatus.Success)
        {
            throw new Exception("fb login fail: " + result.error);
        }
        return result.accessToken.TokenString;
    }


    private static async Task<UserGameServerInfo> RequestLoginGameServerAsync(string access)
    {
        var extra = new Dictionary<string, string>();
        extra["access"] = access;
        return await NetworkManager.Stuff.RequestMustSuccessAsync<UserGameServerInfo>((int)GameHttp.PlayerLogin, extra);
    }

    protected override void OnInactive()
    {
        if (GameStatus.Stuff.developer)
        {
            StuffObject<UIEngine>.Stuff.HideFlaoting<DashboardFloating>();
        }
    }

    /// <summary>
    /// The dashboard floating is hidden before login whether or not developer mode is on.
    /// </summary>
    private async void onFbLoginClick()
    {
        StuffObject<UIEngine>.Stuff.HideFlaoting<DashboardFloating>();
        await Login("fb");
    }

    private void onSolroriaLoginClick()
    {
        Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "closed", null);
    }

    private async void onGuestLoginCllick()
    {
        StuffObject<UIEngine>.Stuff.HideFlaoting<DashboardFloating>();
        await Login("guest");
    }

    public override bool OnGlobleBack()
    {
        return true;
    }
    public void OnButton(string msg)
    {
        if (msg == "developer")
        {
            OnDeveloperButton();
        }
    }
    /// <summary>
    /// Counts taps spaced 0.5 seconds or less apart; a longer gap restarts the count at 1, and the
    /// tenth tap in a row toggles developer mode and resets the count to 0. Example: taps at 0.0,
    /// 0.3 and 0.6 give counts 1, 2 and 3, and a tap 0.8 seconds later starts over at 1.
    /// </summary>
    public void OnDeveloperButton()
    {
            Debug.Log(count);
            float time = Time.time;
            // A lastClickTime of 0 is taken to mean there was no earlier tap, so this tap only
            // starts the count.
            if (lastClickTime == 0) { count = 1; lastClickTime = time; return; }
            float space = time - lastClickTime;
            Debug.Log(space);
            lastClickTime = time;
            if (space <= 0.5f)
            {
                count++;
                if (count >= 10)
                {
                    count = 0;
                    OpenDeveloperMode();
                }
            }
            else { count = 1; }
    }
    float lastClickTime;
    int count;
    /// <summary>
    /// Toggles the developer flag and the dashboard together, showing a dialog that names the new
    /// mode.
    /// </summary>
    private void OpenDeveloperMode()
    {
        if(!GameStatus.Stuff.developer)
        {
            GameStatus.Stuff.developer = true;
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "Now in developer mode", null);
            StuffObject<UIEngine>.Stuff.ShowFloating<DashboardFloating>();
        }else{
            GameStatus.Stuff.developer = false;
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "dev mode closed", null);
            StuffObject<UIEngine>.Stuff.HideFlaoting<DashboardFloating>();
        }
        
    }
}
