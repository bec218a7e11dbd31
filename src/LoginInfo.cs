/*
 * Holds login state through LoginInfo.Stuff: Login fills servers, branches, bindings and
 * announcements, and BindService reads and updates them.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginInfo : StuffObject<LoginInfo>
{
    public Dictionary<string, GameServerInfo> gameServerInfoDic = new Dictionary<string, GameServerInfo>();

    public List<LogiedBranchInfo> logindBranchInfo = new List<LogiedBranchInfo>();

    public List<BindInfo> bindInfoList;

    public List<AnnounceData> announcesLst = new List<AnnounceData>();

    public void Clean()
    {
        gameServerInfoDic.Clear();
        logindBranchInfo.Clear();
        // bindInfoList becomes null rather than empty; the next Login assigns the fetched list
        // again.
        bindInfoList = null;
        announcesLst.Clear();
    }

}
