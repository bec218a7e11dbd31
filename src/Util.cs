/*
 * Wraps page navigation, colour parsing and network calls that many pages repeat. The dialog
 * helpers push a page on the UIEngine stack and fill it right after, and ExitDialog turns the
 * dialog's string callback into a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

// 界面常用工具
public static class Util
{
    // 打开对话框页面；参数同 Dialog.SetInfo（不传 detail），回调收到 "ok" 或 "cancel"
    public static void Dialog(DialogStyle style, string title, string content, StringCallBack cb = null, bool hasAd = false, string left = "", string right = "", bool reverse = false)
    {
        global::Dialog dialog = StuffObject<UIEngine>.Stuff.Forward<global::Dialog>();
        dialog.SetInfo(style, title, content, cb, "", hasAd, left, right, reverse);
    }

    // 退出确认框，确定返回 true
    public static Task<bool> ExitDialog()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        // TrySetResult ignores any later callback, and any answer other than "ok" counts as false.
        Dialog(DialogStyle.DS_ConfirmCancel, "", Localization.Get("PI_EXIT_GAME"), result => tcs.TrySetResult(result == "ok"));
        return tcs.Task;
    }

    // 单个物品奖励提示
    public static void SinglePromptItem(string title, int itemId, int num)
    {
        StuffObject<UIEngine>.Stuff.Forward<SinglePromptItemPage>().SetInfo(title, itemId, num);
    }

    // 头像：交给 UserInfoHeadIcon.setHeadIcon（长度大于 5 的是网络图片地址，否则是头像图集序号）
    public static void setHeadIcon(Image image, string icon)
    {
        UserInfoHeadIcon head = image.GetComponent<UserInfoHeadIcon>() ?? image.gameObject.AddComponent<UserInfoHeadIcon>();
        head.headIcon = image;
        head.setHeadIcon(icon);
    }

    // "#RRGGBB" 或 "RRGGBBAA"，# 可省略
    public static Color HexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        // Example: "#FF8000" becomes "FF8000", giving r = 255/255 = 1, g = 128/255 ≈ 0.5, b = 0
        // and, with only six digits, a = 1; fewer than six digits make Substring throw.
        float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
        float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
        float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
        float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
        return new Color(r, g, b, a);
    }

    // 打点统计：平台命令 0，不阻塞，失败忽略
    public static async void SendStatistics(string name)
    {
        try
        {
            // The method is async void, so the caller continues at once; any exception from the
            // request is caught here and only logged.
            await StuffObject<NetworkManager>.Stuff.RequestMustSuccessAsync<object>((int)PlatformHttp.Logger, new Dictionary<string, string> { { "name", name } });
        }
        catch (Exception e)
        {
            Debug.Log("[Util] statistics " + name + " not sent: " + e.Message);
        }
    }

    public static string encodeUrl(string url)
    {
        // EscapeDataString escapes reserved characters too, so "a b/c" becomes "a%20b%2Fc".
        return Uri.EscapeDataString(url);
    }

    public static string decodeUrl(string url)
    {
        return Uri.UnescapeDataString(url);
    }
}
