// Stand-in for the interstitial ad service: no ad network; Preload marks an ad ready and Show only logs it.
using UnityEngine;

public static class InterAdSerevice
{
    public static bool IsLoaded { get; private set; }

    public static void Preload()
    {
        IsLoaded = true;
    }

    public static void Show()
    {
        if (!IsLoaded)
        {
            return;
        }
        Debug.Log("[InterAdSerevice] interstitial shown");
    }
}
