/*
 * Fills the loading slider from 0 in steps of 0.05 every 0.025 seconds, about 20 steps or half a
 * second, then forwards to LoginPage.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadingPage : Page
{
    public Slider loadingProc;

    public override void OnNavigatedTo()
    {
        loadingProc.value = 0;
        StartCoroutine(yieldUpdateProc());
    }

    IEnumerator yieldUpdateProc()
    {
        while (loadingProc.value < 1)
        {
            yield return new WaitForSeconds(0.025f);
            loadingProc.value += 0.05f;
        }
        StuffObject<UIEngine>.Stuff.Forward<LoginPage>();
    }
}
