// Stand-in for the rewarded video ad service: no ad network; a loaded ad "plays" at once and reports it watched.
using System.Threading.Tasks;
using UnityEngine;

public static class VideoAdService
{
    private static bool loaded;

    public static Task<Result<Status2>> LoadNewAdAsync()
    {
        loaded = true;
        Debug.Log("[VideoAdService] rewarded video loaded");
        return Task.FromResult(new Result<Status2> { status = Status2.Success });
    }

    public static Task<Result<Status3>> ShowAdAsync()
    {
        if (!loaded)
        {
            return Task.FromResult(new Result<Status3> { status = Status3.Fail, errorMsg = "not loaded" });
        }
        loaded = false;
        Debug.Log("[VideoAdService] rewarded video watched");
        return Task.FromResult(new Result<Status3> { status = Status3.Success });
    }
}
