/*
 * Offers account binding before exchanging. Entering the page shows a marker for each binding that
 * is active; the Facebook button starts binding unless already bound, and the other binding's
 * marker is always hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PreExchangePage : Page
{
    public Button btnClose;
    public Button btnBindFb;
    public Button btnBindSolroria;

    public GameObject goBindFb;
    public GameObject goBindSolroria;

    private void Start()
    {
        btnClose.onClick.AddListener(onClloseClick);
        btnBindFb.onClick.AddListener(onFbClick);
        btnBindSolroria.onClick.AddListener(onSolroriaClick);
    }

    public override void OnNavigatedTo()
    {
        bool isBindFb = BindService.IsAlreadyBindFB;
        // Fixed at false, so goBindSolroria is always hidden.
        bool isBindSolroria = false;

        goBindFb.SetActive(isBindFb);
        goBindSolroria.SetActive(isBindSolroria);
    }

    private void onFbClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        if (BindService.IsAlreadyBindFB)
        {
            return;
        }
        BindFBAsync();
    }

    /// <summary>
    /// Plays the object's Animation component each time the page becomes active.
    /// </summary>
    protected override void OnActive()
    {
        this.gameObject.GetComponent<Animation>().Play();
    }

    private async void BindFBAsync()
    {
        try
        {
            await BindService.BindFaceBookAsync();
            // Re-running OnNavigatedTo after a successful bind shows the bound marker; any
            // exception's message is shown in a dialog instead.
            OnNavigatedTo();
        }
        catch (Exception ex)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", ex.Message);
        }
    }

    /// <summary>
    /// Only plays a click sound.
    /// </summary>
    private void onSolroriaClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
    }

    public void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
