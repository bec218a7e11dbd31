// Stand-in for the Audience Network banner wrapper: no ad network, so a load answers "no fill".
using System.Threading.Tasks;
using AudienceNetwork;
using UnityEngine;

public static class AudienceNetworkBannerService
{
    public static Task<Result<Status2>> LoadNewAdAsync(AdSize size)
    {
        Debug.Log("[AudienceNetworkBannerService] no fill for " + size);
        return Task.FromResult(new Result<Status2> { status = Status2.Fail, errorMsg = "no fill" });
    }

    public static void Show(AdPosition position)
    {
    }

    public static void Dispose()
    {
    }
}
