/*
 * Describes one game server, as held in LoginInfo's gameServerInfoDic after login.
 */
using System;

[Serializable]
public class GameServerInfo
{
	public int _id;
	public string remote;
	public string name;
	public int status;
	public long time;
	public int online;

	//_id	int	服务端id
	//remote	string	服务端的http url
	//name	string	服名
	//status	int	服务器状态。0:未知，1:不推荐，2：推荐
	//time	int	服务器创建时间
	//online	int	是否在线。己废弃
}
