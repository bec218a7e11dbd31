/*
 * At startup, sets this object's CanvasScaler to match height on screens wider than a 720x1280
 * aspect ratio, and width otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ScreenMatch : MonoBehaviour
{
    void Start()
    {
        float preWidth = 720;
        float preHeight = 1280;
        float height = 0;
        float width = Screen.width;
        height = Screen.height;
        float preRatio = preWidth / preHeight;
        float ratio = width / height;
        CanvasScaler cs = transform.GetComponent<CanvasScaler>();
        // A 1080x1920 screen gives 0.5625, equal to preRatio, so it takes the width branch.
        if (ratio > preRatio)
        {
            cs.matchWidthOrHeight = 1;

        }
        else
        {
            cs.matchWidthOrHeight = 0;
        }
    }
    void Update()
    {

    }
}
