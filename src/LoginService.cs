/*
 * Signs a player into the platform as guest or fb, then loads the data that depends on that
 * session. Login first gets a UserPlatformInfo and records it as a LogiedBranchInfo. It then
 * starts the server, announcement and bind list requests together and stores each result in
 * LoginInfo.Stuff. Facebook tokens come from the GetThirdLoginAccessTokenAsync delegate, which
 * must be assigned before any fb login, including the ones BindService makes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class LoginService
{
	/// <summary>
	/// Given a branch name, returns that provider's access token; only "fb" is passed here.
	/// </summary>
	public static Func<string, Task<string>> GetThirdLoginAccessTokenAsync; 

	public static async Task Login(string branch)
	{
		// 请求登录数据
		UserPlatformInfo platformInfo = await RequestLoginPlatformAsync(branch);
		
		
		LogiedBranchInfo info = new LogiedBranchInfo();
		info.branch = branch;
		info.info = platformInfo;
		// The branch is recorded before the follow-up requests, so it stays listed even if one of
		// them throws.
		LoginInfo.Stuff.logindBranchInfo.Add(info);


		// All three requests start before any await, so they run concurrently; the server and
		// announcement requests use the access token, and the bind list request uses the guid.
		Task<Dictionary<string, GameServerInfo>> gameServerInfoTask = RequestGameServerInfoAsync(platformInfo.access, branch); // 登录网关服中的游戏服务器
		Task<List<AnnounceData>> annonceTask = RequestGameAnnounceAsync(platformInfo.access, branch); // 这是平台公告请求
		Task<List<BindInfo>> bindInfoListTask = RequestBindInfo(platformInfo.guid, branch);  // 请求账号绑定数据

		// Results are awaited and stored in the order servers, binds, announcements; an earlier
		// failure leaves the later fields unchanged.
		Dictionary<string, GameServerInfo> gameServerInfos = await gameServerInfoTask;
		LoginInfo.Stuff.gameServerInfoDic = gameServerInfos;


		List<BindInfo> bindInfos = await bindInfoListTask;
		LoginInfo.Stuff.bindInfoList = bindInfos;

		List<AnnounceData> announceDatas = await annonceTask;
		LoginInfo.Stuff.announcesLst = announceDatas;
	}

private static async Task<UserPlatformInfo> RequestLoginPlatformAsync(string branch)
{
	UserPlatformInfo platformInfo = null;

	if (branch == "guest")
	{
		platformInfo = await RequestLoginPlatformAsGuestAsync();
	}
	else if (branch == "fb")
	{
		platformInfo = await RequestLoginPlatformAsFBAsync();
	}
	else
	{
		// Only the guest and fb branches are accepted.
		throw new Exception("Login platform fail, unsupported branch: " + branch);
	}

	return platformInfo;
}

private static async Task<UserPlatformInfo> RequestLoginPlatformAsGuestAsync()
{
	string guestId = SolroriaLoginUtil.LoadOrCreateGuestId();

	// 发送请求
	Dictionary<string, string> requestParam = new Dictionary<string, string>();
	// The persisted guest id is sent as both username and code.
	requestParam.Add("username", guestId);
	requestParam.Add("code", guestId);
	return await NetworkManager.Stuff.RequestMustSuccessAsync<UserPlatformInfo>(LoginNetwork.LOGIN, requestParam, "guest");
}

	public static async Task<UserPlatformInfo> RequestLoginPlatformAsFBAsync()
	{
		if (GetThirdLoginAccessTokenAsync == null)
		{
			throw new Exception("delegate GetThirdLoginAccessToken not register. set LoginService.GetThirdLoginAccessTokenAsync first");
		}

		// 拿到第三方accesstoken	
		string thirdAccessToken =  await GetThirdLoginAccessTokenAsync("fb");

		// 登录第三方
		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("token", thirdAccessToken);
		return await NetworkManager.Stuff.RequestMustSuccessAsync<UserPlatformInfo>(LoginNetwork.LOGIN, requestParam, "fb");
	}

	private static async Task<Dictionary<string, GameServerInfo>> RequestGameServerInfoAsync(string access, string branch)
	{
		// 登录成功后返回access
		// 使用access请求游戏服务器

		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("access", access);
		return await NetworkManager.Stuff.RequestMustSuccessAsync<Dictionary<string, GameServerInfo>>( LoginNetwork.SERVER, requestParam, branch);
	}

	private static async Task<List<BindInfo>> RequestBindInfo(string guid, string branch)
	{
		// 登录成功后返回access
		// 请求绑定列表

		Debug.Log(guid);
		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("guid", guid);
		return await NetworkManager.Stuff.RequestMustSuccessAsync<List<BindInfo>>(LoginNetwork.BIND_LIST, requestParam, branch);
	}

	public static async Task<List<AnnounceData>> RequestGameAnnounceAsync(string access, string branch) // 请求游戏公告
	{
		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("access", access);
		// Announcements are fetched with the CONFIG command.
		return await NetworkManager.Stuff.RequestMustSuccessAsync<List<AnnounceData>>(LoginNetwork.CONFIG, requestParam, branch);
	}
}
