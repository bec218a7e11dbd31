/*
 * Plain data filled by GameInfo's merge, which matches JSON keys to these public field names;
 * renaming a field stops it from being updated.
 */
using System.Collections.Generic;

// 角色数据（字段名与服务器 JSON 一致）
public class RoleData
{
    public string _id;
    public string name;
    public string icon;             // 头像：长度大于 5 为 url，否则为头像序号
    public int union;
    public int lv;
    public int step;                // 新手引导已完成的步数
    public int bindAward;           // 已领取绑定 FB 奖励次数
    public int ExDays;              // 兑换所需的累计天数
    public int totalMatch;
    public int totalWin;
    public int killed;
    public int killNumber;
    /// <summary>
    /// Starts empty, so index 0 or 1 is out of range until the server sends the array.
    /// </summary>
    public List<int> wcArr = new List<int>();  // 环游：[0] 所在格，[1] 已完成圈数
    public InviteFriendInfo inviteFriend;
    public AddressInfo address;

    public string Icon
    {
        get { return icon; }
    }
}

public class InviteFriendInfo
{
    public int inviteNum;
    public int getGiftNum;
}

public class AddressInfo
{
    public string firstName;
    public string lastName;
    public string phone;
    public string email;
    public string address;
}
