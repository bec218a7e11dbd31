/*
 * Both properties read PlayerPrefs on every get and save at once on every set. Branch defaults to
 * an empty string, and Work defaults to false, stored as 1 or 0.
 */
using UnityEngine;

// 自动登录：上次登录的分支（guest/fb）和是否在下次进入登录页时自动登录，保存在 PlayerPrefs
public class AutoLoginManager : StuffObject<AutoLoginManager>
{
    public string Branch
    {
        get { return PlayerPrefs.GetString("autoLoginBranch", ""); }
        set { PlayerPrefs.SetString("autoLoginBranch", value); PlayerPrefs.Save(); }
    }

    public bool Work
    {
        get { return PlayerPrefs.GetInt("autoLoginWork", 0) == 1; }
        set { PlayerPrefs.SetInt("autoLoginWork", value ? 1 : 0); PlayerPrefs.Save(); }
    }
}
