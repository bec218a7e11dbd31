// Stand-in for the banner ad service: no ad network, so Preload answers "no fill" and pages keep their placeholder.
using System.Threading.Tasks;
using UnityEngine;

public static class BannerAdService
{
    public static Task<bool> Preload()
    {
        Debug.Log("[BannerAdService] no fill");
        return Task.FromResult(false);
    }

    public static void Show(RectTransform rect, AFPBannerView view)
    {
        Debug.Log("[BannerAdService] nothing to show");
    }

    public static void TryDispose()
    {
    }
}
