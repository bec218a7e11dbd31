/*
 * GotoMainPageWithRole sends the role select, item and daily requests one after another, awaiting
 * each, and only then opens MainPage. GotoLoginPageAndCleanData tears down battle and socket
 * state, clears login and player data, turns off auto-login and shows LoginPage.
 */
using System.Collections.Generic;
using UnityEngine;

// 页面之间的流程：带角色进入主界面、清理数据回到登录页
public static class GameService
{
    public static async void GotoMainPageWithRole(RoleInfo role)
    {
        // 选择角色，再拉取道具与每日数据；回复中的 cache 由 GameNetwork 预处理写入 GameInfo
        var select = new Dictionary<string, string>();
        select["uid"] = role._id;
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<object>((int)GameHttp.RoleSelect, select);
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<object>((int)GameHttp.RoleItemGet, new Dictionary<string, string>());
        await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<object>((int)GameHttp.RoleDailyGet, new Dictionary<string, string>());

        StuffObject<UIEngine>.Stuff.Forward<MainPage>();
    }

    public static void GotoLoginPageAndCleanData()
    {
        // Battle state is cleared only while a battle manager exists and a role is still loaded,
        // which must be checked before GameInfo.Clean below nulls roleData.
        if (Singleton<BattleManager>.HasInstance() && GameInfo.Stuff.roleData != null)
        {
            Singleton<BattleManager>.ins.Clear();
        }
        StuffObject<WebSocketManager>.Stuff.Close();

        LoginInfo.Stuff.Clean();
        GameInfo.Stuff.Clean();
        // 主动回到登录页后不再自动登录，显示登录按钮
        AutoLoginManager.Stuff.Work = false;

        // Going back to a LoginPage already in the stack avoids pushing a second one.
        if (StuffObject<UIEngine>.Stuff.FindPage<LoginPage>() != null)
        {
            StuffObject<UIEngine>.Stuff.BackTo<LoginPage>();
        }
        else
        {
            StuffObject<UIEngine>.Stuff.Forward<LoginPage>();
        }
    }
}
