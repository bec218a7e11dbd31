/*
 * Links and unlinks a Facebook login on the signed-in account, using the branch sessions and bind
 * list that LoginService.Login stores in LoginInfo.Stuff. Binding needs a guest session and no
 * existing fb binding: it logs into the platform through Facebook, submits both access tokens,
 * then records the binding locally. Unbinding needs an existing fb binding. It takes the fb access
 * token from an fb session or from a fresh Facebook login, then sends the removal on the first
 * signed-in branch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public static class BindService
{
    public static async Task BindFaceBookAsync()
    {
        Debug.Log("[BindService] BindFaceBookAsync...");
        if (IsAlreadyBindFB)
        {
            throw new Exception("already bind fb");
        }
        // The guest session is required because its access token is sent as access1, next to the
        // new fb token.
        if (!IsGuestBranchLogined)
        {
            throw new Exception("current is not guest login");
        }
        UserPlatformInfo guestInfo = FindLoginedBranchInfo("guest");
        string guestAccess = guestInfo.access;
        
        // Runs a full fb platform login through LoginService, which needs
        // GetThirdLoginAccessTokenAsync to be registered.
        UserPlatformInfo fbInfo = await LoginService.RequestLoginPlatformAsFBAsync();

        Dictionary<string, string> param = new Dictionary<string, string>();
        param["access1"] = guestAccess;
        param["access2"] = fbInfo.access;
        
        await NetworkManager.Stuff.RequestMustSuccessAsync(LoginNetwork.BIND_SUBMIT, param, "guest");

        // Only sdk is filled in, which is enough for IsAlreadyBindFB to report true without
        // reloading the bind list; _id and guid stay null.
        BindInfo bindInfo = new BindInfo();
        bindInfo.sdk = "fb";
        
        LoginInfo.Stuff.bindInfoList.Add(bindInfo);
        Debug.Log("[BindService] complete");
    }
    
    public static async Task UnbindFaceBookAsync()
    {
        Debug.Log("[BindService] UnbindFaceBookAsync...");

        if (!IsAlreadyBindFB)
        {
            throw new Exception("fb not binded");
        }

        string fbAccess = null;

        // An existing fb session supplies its access token directly, with no new Facebook login.
        if (IsFbBranchLogied)
        {
            fbAccess = FindLoginedBranchInfo("fb").access;
        }
        else
        {
            UserPlatformInfo fbInfo = await LoginService.RequestLoginPlatformAsFBAsync();
            UserPlatformInfo guestInfo = FindLoginedBranchInfo("guest");
            // The fresh fb login must resolve to the same platform guid as the guest session,
            // showing that this Facebook account is the one bound to it.
            if (fbInfo.guid == guestInfo.guid)
            {
                fbAccess = fbInfo.access;
            }
            else
            {
                throw new Exception("the fb account not bind to current logied account");
            }
        }

        // The removal is sent on whichever branch was signed in first, which need not be fb.
        LogiedBranchInfo logiedInfo = FindFirstLoginedBranchInfo();
        string firstBranch = logiedInfo.branch;
        
        Dictionary<string, string> param = new Dictionary<string, string>();
        param["access"] = fbAccess;
        await NetworkManager.Stuff.RequestMustSuccessAsync(LoginNetwork.BIND_REMOVE, param, firstBranch);
        LoginInfo.Stuff.bindInfoList.RemoveAll(b => b.sdk == "fb");
        Debug.Log("[BindService] complete");
    }

    public static bool IsAlreadyBindFB
    {
        get
        {
            // Scans the bind list that Login stored, looking for any entry with sdk "fb".
            foreach (var b in LoginInfo.Stuff.bindInfoList)
            {
                if (b.sdk == "fb")
                {
                    return true;
                }
            }

            return false;
        }
    }

    public static bool IsGuestBranchLogined
    {
        get
        {
            foreach (var logiedBranchInfo in LoginInfo.Stuff.logindBranchInfo)
            {
                if (logiedBranchInfo.branch == "guest")
                {
                    return true;
                }
            }

            return false;
        }
    }

    public static bool IsFbBranchLogied
    {
        get
        {
            foreach (var logiedBranchInfo in LoginInfo.Stuff.logindBranchInfo)
            {
                if (logiedBranchInfo.branch == "fb")
                {
                    return true;
                }
            }

            return false;
        }
    }
        
    public static LogiedBranchInfo FindFirstLoginedBranchInfo()
    {
        List<LogiedBranchInfo> branchInfo = LoginInfo.Stuff.logindBranchInfo;
        if (branchInfo == null)
        {
            return null;
        }
        // Returns the earliest added branch; a list that is empty but not null throws here instead
        // of returning null.
        return branchInfo[0];
    }

    /// <summary>
    /// Returns the info of the first entry whose branch matches, or null when none matches or the
    /// list is null.
    /// </summary>
    public static UserPlatformInfo FindLoginedBranchInfo(string branch)
    {
        List<LogiedBranchInfo> branchInfo = LoginInfo.Stuff.logindBranchInfo;
        if (branchInfo == null)
        {
            return null;
        }

        foreach (var logiedBranchInfo in branchInfo)
        {
            if (logiedBranchInfo.branch == branch)
            {
                return logiedBranchInfo.info;
            }
        }

        return null;
        
    }
}
