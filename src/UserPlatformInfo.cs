/*
 * Holds a platform login result; LoginService and BindService read its access token and guid.
 */
using System;

[Serializable]
public class UserPlatformInfo
{
	//属性			描述
	//guid	string	唯一guid，注意：如果使用匿名帐号登录，则客户端需自备guid login返回此属性
	public string guid; 
	//gzone	list	游戏分区，类型为字符串数组，每组分区用|来分隔
	public string[] gzone; 
	//access	string	用户唯一令牌 login返回此属性
	public string access;
}
