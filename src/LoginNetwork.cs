/*
 * Maps login command ids to platform server URLs. Setting Server stores the base URL and registers
 * all six commands with NetworkManager. Server must therefore be set before any login request, and
 * setting it again registers them again under the new base.
 */
using System;
using UnityEngine;

public class LoginNetwork
{
	public const int LOGIN = 100000; // 平台登录
	public const int SERVER = 100001; // 游戏服务器
	public const int CONFIG = 100002; // 游戏配置
	public const int BIND_LIST = 100003;
	public const int BIND_SUBMIT = 100004; // 绑定绑定
    public const int BIND_REMOVE = 100005; // 解绑定

	private static void RegisterLoginHttpCommand()
	{
		RegisterCommand(LOGIN, "/login/");
		RegisterCommand(SERVER, "/server/");
		RegisterCommand(CONFIG, "/config/");
		RegisterCommand(BIND_LIST, "/bind/list");
		RegisterCommand(BIND_SUBMIT, "/bind/submit");
		RegisterCommand(BIND_REMOVE, "/bind/remove");
	}

	private static string _server;
	public static string Server
	{
		set
		{
			_server = value;
			Debug.Log("[LoginNetwork] Platform server has been set to: " + value);
			RegisterLoginHttpCommand();
		}
	}


	private static void RegisterCommand(int id, string urlPostFix, bool block = true)
	{
		// URLs are plain concatenation: base "S" and "/bind/list" give "S/bind/list", so a base
		// ending in / yields a double slash. Every command here keeps the default block value of
		// true.
		string url = EnsureServerURL() + urlPostFix;
		NetworkCommandInfo info = new NetworkCommandInfo();
		info.url = url;
		info.isBlock = block;
		NetworkManager.Stuff.RegisterCommand(id, info);
	}
	
	private static string EnsureServerURL()
	{
		if (_server == null)
		{
			throw new Exception("[LoginNetwork] platformServerUrl not set yet, use GameHttp.platformServerUrl to set");
		}

		return _server;
	}
}
