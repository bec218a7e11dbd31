/*
 * Wraps Facebook SDK callbacks in Tasks by completing a TaskCompletionSource inside each callback.
 * InitFBAsync is meant to finish before login or Graph calls; its static init flag makes later
 * calls complete at once. LoginFBAsync turns the SDK login result into an FBLiginResult status,
 * and RequestPictureAsync resolves to the profile picture URL or an empty string.
 */
using Facebook.Unity;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public static class FacebookService
{
    private static bool init;

    public static Task InitFBAsync()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        
        // Once init is true, FB.Init is skipped and the returned task is already completed.
        if (init)
        {
            tcs.SetResult(true);
            return tcs.Task;
        }

        // init and the task result are set together inside the callback, after the deferred app
        // link fetch is started with no handler.
        FB.Init(() => {
            init = true;
            FB.Mobile.FetchDeferredAppLinkData(null);
            tcs.SetResult(true);
        });

        return tcs.Task;
    }
    
    public static void Logout()
    {
        if (AccessToken.CurrentAccessToken != null)
        {
            FB.LogOut();
        }
    }

    public static Task<FBLiginResult> LoginFBAsync()
    {
        // Any existing token is logged out first, so every call goes through a fresh login that
        // asks for public_profile and email read permissions.
        if (AccessToken.CurrentAccessToken != null)
        {
            FB.LogOut();
        }
        
        TaskCompletionSource<FBLiginResult> tcs = new TaskCompletionSource<FBLiginResult>();
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" },
            result =>
            {
                FBLiginResult fbLoginResult = new FBLiginResult();
                fbLoginResult.rawResult = result;
                // Cancelled is checked before Error, so a cancelled login reports Cancel even if
                // error text is present; accessToken is filled only on Success.
                if (result.Cancelled)
                {
                    fbLoginResult.status = ResultStatus.Cancel;
                }
                else if (!string.IsNullOrEmpty(result.Error))
                {
                    fbLoginResult.status = ResultStatus.Fail;
                    fbLoginResult.error = result.Error;
                }
                else
                {
                    fbLoginResult.status = ResultStatus.Success;
                    fbLoginResult.accessToken = result.AccessToken;
                }
                tcs.SetResult(fbLoginResult);
            });
        return tcs.Task;
    }

    public static Task<string> RequestPictureAsync()
    {
        TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
        // 请求图像
        Dictionary<string, string> queryDict = new Dictionary<string, string>();
        queryDict["fields"] = "id,name,picture"; // 我们填入的url字段为name与picture，将会得到命名为name与picture的属性数据

        FB.API("me", HttpMethod.GET, new FacebookDelegate<IGraphResult>( r => 
        {
            IDictionary<string, object> dictionary = r.ResultDictionary;
            if (dictionary.ContainsKey("picture"))
            {
                // The Graph response nests the picture as picture.data.url, so the URL string is
                // read from that inner dictionary.
                IDictionary<string, object> pic = (IDictionary<string, object>)(((IDictionary<string, object>)dictionary["picture"])["data"]);
                string url = pic["url"] as string;
                tcs.SetResult(url);
            }
            else
            {
                // A response with no picture key resolves to an empty string rather than a failed
                // task.
                tcs.SetResult("");
            }
        }), queryDict);
        return tcs.Task;
    }
}

/// <summary>
/// Result of LoginFBAsync: error is set only on Fail and accessToken only on Success, while
/// rawResult always holds the SDK result.
/// </summary>
public class FBLiginResult
{
    public ResultStatus status;
    public AccessToken accessToken;
    public string error;
    public ILoginResult rawResult;

    public override string ToString()
    {
        // rawResult is left out of the text.
        return $"[status: {status}, accessToken: {accessToken}, error: {error}]";
    }
}
