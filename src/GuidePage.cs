/*
 * Drives a tutorial overlay. step0 shows a plain tap-to-continue layer. step1 shows a localized
 * dialog, either at once or after a staged delay with an optional pulsing copy of a scene object.
 * step2 clones a named scene object under the overlay and points a looping finger and ring at it.
 * Each step first calls disactiveAll, which hides every panel and destroys clones left by an
 * earlier step. The tap handlers report the next guide step to the server, with lastId keeping a
 * step from being sent twice, then either go back or ask GuideCtr for the next guide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GuidePage : Page
{
    public Button btnTocher;
    public GameObject goDelayBlock;
    public GameObject goTalkBk;
    public GameObject goTalkContent;
    public Text textTalk;
    public GameObject goGuideSpecial;
    public GameObject goGuideClick;
    public GameObject coloneParent;
    public Transform toucher;
    public Transform quan;
    public Transform finger;

    public GameObject specialShowParent;

    private GameObject goToClick;
    private GameObject goSpecialShow;
    void Start()
    {
        // Both pulse loops restart forever with no end condition, so the ring and finger keep
        // animating for the life of the page; each cycle lasts 0.6 seconds.
        Sequence s1 = DOTween.Sequence();
        s1.Append(quan.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .3f));
        s1.Append(quan.DOScale(Vector3.one, .3f));
        s1.SetLoops(-1, LoopType.Restart);
        s1.Play();

        Sequence s2 = DOTween.Sequence();
        s2.Append(finger.DOLocalMove(new Vector3(47, -51, 0), .3f));
        s2.Append(finger.DOLocalMove(new Vector3(27, -31, 0), .3f));
        s2.SetLoops(-1, LoopType.Restart);
        s2.Play();
    }
    public override void OnNavigatedTo()
    {
        
    }

    /// <summary>
    /// Returns the overlay to a blank state; DestroyImmediate removes the clones in the same frame,
    /// so the next step's clone never overlaps the old one.
    /// </summary>
    void disactiveAll()
    {
        goGuideSpecial.SetActive(false);
        goDelayBlock.SetActive(false);
        goTalkBk.SetActive(false);
        goTalkContent.SetActive(false);
        goGuideClick.SetActive(false);


        if(goSpecialShow!=null)
        {
            DestroyImmediate(goSpecialShow);
        }
        if(goToClick!= null)
        {
            DestroyImmediate(goToClick);
        }
    }
    public void step0()
    {//剧情到点击一下继续这块
        disactiveAll();
        goGuideSpecial.SetActive(true);
    }
    
    public void step1(string dialog,bool delay ,string specialPath)
    {
        // The text is set before disactiveAll, which hides the panels but does not clear the text,
        // so the content is ready when the panels reappear.
        textTalk.text = Localization.Get(dialog);
        disactiveAll();
        
        // With delay, a blocking layer covers the screen for the coroutine's timeline; without it,
        // the dialog shows at once and specialPath is not used.
        if (delay)
        {
            goDelayBlock.SetActive(true);
            StartCoroutine(yieldDialog(specialPath));
        }
        else
        {
            goTalkBk.SetActive(true);
            goTalkContent.SetActive(true);
        }
    }

    /// <summary>
    /// Timeline: after 1 second the blocker drops and the dialog background appears, the optional
    /// copy starts pulsing, and after a further 1.5 seconds (2.5 in total) the dialog text appears.
    /// </summary>
    System.Collections.IEnumerator yieldDialog(string specialPath)
    {
        yield return new WaitForSeconds(1.0f);
        goDelayBlock.SetActive(false);
        goTalkBk.SetActive(true);


        if(!string.IsNullOrEmpty(specialPath))
        {
            // GameObject.Find only matches active objects by name or hierarchy path; when nothing
            // matches, no copy is made and no pulse starts.
            GameObject go = GameObject.Find(specialPath);
            if(go!=null)
            {
                goSpecialShow  = GameObject.Instantiate(go);
                goSpecialShow.transform.parent = specialShowParent.transform;
                // World position is copied after reparenting so the clone sits exactly over the
                // original, then scale is reset to 1 in the new parent's space.
                goSpecialShow.transform.position = go.transform.position;
                goSpecialShow.transform.localScale = new Vector3(1,1,1);
            }
        }
        if(goSpecialShow!= null)
        {
            Sequence s1 = DOTween.Sequence();
            s1.Append(goSpecialShow.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), .3f));
            s1.Append(goSpecialShow.transform.DOScale(new Vector3(1.01f, 1.01f, 1f), .3f));
            s1.SetLoops(-1, LoopType.Restart);
            s1.Play();
        }

        yield return new WaitForSeconds(1.5f);
        goTalkContent.SetActive(true);
        goGuideClick.SetActive(false);
    }

    /// <summary>
    /// The real object stays untouched; a copy at the same world position is shown under
    /// coloneParent, the toucher marker moves onto it, and taps reach the real button only through
    /// btnTocher.
    /// </summary>
    public void step2(string path)
    {
        disactiveAll();
        goGuideClick.SetActive(true);
        GameObject go = GameObject.Find(path);
        if(go != null)
        {
            goToClick = GameObject.Instantiate(go);
            goToClick.transform.parent = coloneParent.transform;
            goToClick.transform.position = go.transform.position;
            goToClick.transform.localScale = new Vector3(1,1,1);
            goToClick.GetComponent<Button>();
            toucher.position = goToClick.transform.position;
        }

        // 点击层用自己的事件转发被引导按钮的点击，不与那个按钮共用（RemoveAllListeners 不会清掉它的监听）
        btnTocher.onClick = new Button.ButtonClickedEvent();
        if(go != null)
        {
            // A tap on the overlay first runs the guided button's own handlers, then reports the
            // step through onNextStepClick2.
            btnTocher.onClick.AddListener(go.GetComponent<Button>().onClick.Invoke);
        }
        btnTocher.onClick.AddListener(onNextStepClick2);
    }

    /// <summary>
    /// Holds the step number last sent. Example: with roleData.step at 3 the first tap sends "4"
    /// and sets lastId to 4, and a repeat tap before step changes sees 4 again and returns.
    /// </summary>
    int lastId;
    /// <summary>
    /// Reports step+1 and, once the request completes, goes back from the guide page.
    /// </summary>
    public async void onNextStepClick1()
    {
        if(lastId == GameInfo.Stuff.roleData.step+1)return;
        lastId = GameInfo.Stuff.roleData.step+1;
        Dictionary<string, string> parm = new Dictionary<string, string>();
        parm["step"] = (GameInfo.Stuff.roleData.step+1).ToString();
        await NetworkManager.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.GuideStep,parm);
        StuffObject<UIEngine>.Stuff.Back();
    }
    /// <summary>
    /// Sends the same report as onNextStepClick1, but then calls GuideCtr.CheckGuide with an empty
    /// string instead of going back.
    /// </summary>
    public async void onNextStepClick2()
    {
        if(lastId == GameInfo.Stuff.roleData.step+1)return;
        lastId = GameInfo.Stuff.roleData.step+1;
        Dictionary<string, string> parm = new Dictionary<string, string>();
        parm["step"] = (GameInfo.Stuff.roleData.step+1).ToString();
        await NetworkManager.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.GuideStep,parm);
        GuideCtr.CheckGuide("");
    }

    public override bool OnGlobleBack()
    {
        return true;
    }
}
