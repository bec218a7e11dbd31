/*
 * Shows an effect object and calls delegatePlayFinish after duration seconds; each Play(true)
 * restarts that wait.
 */
using System;
using System.Collections;
using UnityEngine;

// 简单界面特效：CachObj 是特效的显示物体，播放固定时长后回调 delegatePlayFinish
public class UIFxSimple : MonoBehaviour
{
    public GameObject CachObj;
    public float duration = 1f;

    public Action delegatePlayFinish;

    // show 为 false 时只隐藏特效，计时由调用方用 waitFinish 自己启动
    public void Play(bool show)
    {
        CachObj.SetActive(show);
        if (show)
        {
            // The host object is activated first because Unity cannot start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(waitFinish());
        }
    }

    public IEnumerator waitFinish()
    {
        yield return new WaitForSeconds(duration);
        if (delegatePlayFinish != null)
        {
            delegatePlayFinish();
        }
    }
}
