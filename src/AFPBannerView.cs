/*
 * Reads an ad server reply held in an APFData and takes the native ad's image, click link and
 * tracker URLs from fixed positions in its JSON. It shows the reply's texture, scaled against this
 * object's RectTransform size. Set must run before OnClick, because it fills the tracker lists and
 * the link that OnImpress and OnClick read. Trackers go out as GET requests through
 * AFPUtil.FillURL, and their responses are not read. The object starts hidden and is shown only
 * when a reply reports the status "Ok".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using CustomLitJson;

/// <summary>
///     Attach on a game object with size value of the banner view
/// </summary>
public class AFPBannerView : MonoBehaviour
{
    [SerializeField] [ReadOnly] private string linkUrl;
    private List<string> clickTrackerList;
    private List<string> impTrackerList;

    private void Awake()
    {
        // The banner stays hidden until Set gets a usable reply, so an empty banner is never
        // shown.
        gameObject.SetActive(false);
    }

    public void Set(APFData data)
    {
        if (data == null)
        {
            gameObject.SetActive(false);
            return;
        }

        JsonData jsonData = data.raw;
        // Any status other than exactly "Ok" hides the banner but keeps the tracker lists and link
        // from an earlier Set.
        if (jsonData["status"].ToString() != "Ok")
        {
            gameObject.SetActive(false);
            return;
        }

        // Only the first placement's first ad is used, and the path expects every key and index to
        // exist.
        JsonData nativeField = jsonData["data"]["plcmts"][0]["ads"][0]["adm"]["native"];

        JsonData imptrackers = nativeField["imptrackers"];
        impTrackerList = StringListJsonDataToNativeStringList(imptrackers);

        JsonData imgField = nativeField["assets"][0]["img"];
        string imageMaterialUrl = imgField["url"].ToString();
        imgField.TryGet("w", 0);
        imgField.TryGet("h", 0);

        JsonData linkField = nativeField["link"];
        string linkUrl = linkField["url"].ToString();

        JsonData clickTracker = linkField["clicktrackers"];
        clickTrackerList = StringListJsonDataToNativeStringList(clickTracker);

        //Load images
        // 横幅此时还隐藏着（Awake 隐藏了它），要连未激活的一起找
        RawImage image = GetComponentInChildren<RawImage>(true);
        image.texture = data.texture;
        // This gives the image its texture's pixel size, which the scale below then multiplies.
        image.SetNativeSize();

        //Scaling image before Assign
        RectTransform viewSize = this.GetComponent<RectTransform>();
        RectTransform imageViewRect = image.GetComponent<RectTransform>();
        float scale = MathUtil.GetScaleLetRectATouchRectB(imageViewRect.sizeDelta, viewSize.sizeDelta);
        Vector2 sz = imageViewRect.sizeDelta;
        // Both axes are multiplied by the same number, so the aspect ratio is kept. For example, a
        // 600x300 image with a scale of 0.5 becomes 300x150.
        sz *= scale;
        imageViewRect.sizeDelta = sz;

        //Assign fields
        this.linkUrl = linkUrl;

        gameObject.SetActive(true);
        // Impression trackers are sent every time Set succeeds.
        OnImpress();
    }

    private void OnImpress()
    {
        if (impTrackerList != null)
            foreach (string traker in impTrackerList)
            {
                Debug.Log("imp tracker: " + traker);
                RequestNoResponse(traker);
            }
    }

    private static List<string> StringListJsonDataToNativeStringList(JsonData jsonArray)
    {
        // Input that is not an array throws. An empty array gives an empty list.
        if (jsonArray.IsArray == false)
            throw new Exception("JsonData is not a Array type");

        int size = jsonArray.Count;
        List<string> list = new List<string>();
        for (int i = 0; i < size; i++)
        {
            String str = jsonArray[i].ToString();
            list.Add(str);
        }

        return list;
    }

    /// <summary>
    /// The task fails on an HTTP or network error. Otherwise the downloaded bytes are decoded into
    /// a new texture, and LoadImage replaces its 2x2 starting size.
    /// </summary>
    private static Task<Texture2D> RequestTextureAsync(string url)
    {
        var tcs = new TaskCompletionSource<Texture2D>();
        var webRequest = UnityWebRequest.Get(url);
        UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();
        operation.completed += (a) =>
        {
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                tcs.SetException(new Exception("http error"));
            }
            else
            {
                var retBytes = webRequest.downloadHandler.data;
                var tex = new Texture2D(2, 2);
                tex.LoadImage(retBytes);
                tcs.SetResult(tex);
            }
        };

        return tcs.Task;
    }

    public void OnClick()
    {
        if (clickTrackerList != null)
            foreach (string traker in clickTrackerList)
            {
                Debug.Log("click tracker: " + traker);
                RequestNoResponse(traker);
            }

        // Click trackers are sent even when there is no link to open.
        if (linkUrl != "" && linkUrl != null)
        {
            Application.OpenURL(linkUrl);
            return;
        }
    }

    private static void RequestNoResponse(string url)
    {
        // The request is started, but nothing reads its response; it is released once done.
        UnityWebRequest unityWebRequest = UnityWebRequest.Get(AFPUtil.FillURL(url));
        UnityWebRequestAsyncOperation operation =
            unityWebRequest
                .SendWebRequest();
        operation.completed += (op) => unityWebRequest.Dispose();
    }
}
