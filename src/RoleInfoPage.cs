/*
 * Shows a player's record from the RoleData passed as the page parameter: match totals, losses,
 * win rate, kill counts, name, head icon, and alliance logo and name. Start wires the buttons,
 * with OK and close both going back. OnNavigatedTo refills every field each time the page is shown
 * and offers the edit button only when the role is the local player's own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoleInfoPage : Page
{
    public Image headIcon;
    public Text texPlayerName;

    public Image unionIcon;
    public Text unionName;
    public Text textTotalMatch;
    public Text textWinRate;
    public Text textTotalWin;
    public Text textTotalLose;
    public Text textKillNum;
    public Text textKilled;
    public Text textDailyWin;
    public Text textWeeklyWin;
    public Text textMonthlyWin;
    public Button btnEditor;
    public Button btnOk;
    public Button btnClose;


    void Start()
    {
        btnEditor.onClick.AddListener(onBtnEditorClick);
        btnOk.onClick.AddListener(onBtnOkClick);
        btnClose.onClick.AddListener(onBtnOkClick);
    }

    protected override void OnActive()
    {
        GetComponent<Animation>().Play();
    }

    public override void OnNavigatedTo()
    {
        RoleData data = ( RoleData )param;

        textTotalMatch.text = data.totalMatch.ToString();
        textTotalWin.text = data.totalWin.ToString();
        // Losses are derived as matches minus wins rather than read from the data.
        textTotalLose.text = ( data.totalMatch - data.totalWin ).ToString();

        // Zero matches shows 100% instead of dividing by zero; otherwise integer division
        // truncates, e.g. 7 wins of 9 gives 700 / 9 = 77%.
        if( data.totalMatch == 0 )
            textWinRate.text = "100%";
        else
            textWinRate.text = ( data.totalWin *100 / data.totalMatch )+ "%";
        textKillNum.text = data.killed.ToString();
        textKilled.text = data.killNumber.ToString();

        // The player's own profile shows the edit button with OK shifted to x 117 beside it; any
        // other profile centres OK at x 0.
        if( data._id == GameInfo.Stuff.roleData._id )
        {
            btnEditor.gameObject.SetActive( true );
            btnOk.transform.localPosition = new Vector3( 117, -116, 0 );
        }
        else
        {
            btnEditor.gameObject.SetActive( false );
            btnOk.transform.localPosition = new Vector3( 0, -116, 0 );
        }

        texPlayerName.text = data.name;
        

        Util.setHeadIcon( headIcon, data.Icon );


        // Alliance rows are looked up by the union number in string form.
        AllianceRow alliance = StaticData.Stuff.AllianceTable[data.union.ToString()];
        unionIcon.sprite = ResLoader.Instance.loadSprite( "UnionIconAtlase", alliance.logo );

        // The returned string is not used; the language index is read right after as an index into
        // the alliance name array.
        if( Localization.mLanguageIndex==-1)
        {
            Localization.Get( "PI_OK" );
        }

        unionName.text = alliance.name[Localization.mLanguageIndex];

    }





    /// <summary>
    /// Switches to the other-player layout by hiding edit and centring OK, as OnNavigatedTo does
    /// for foreign roles.
    /// </summary>
    public void CloseEditor()
    {
        btnEditor.gameObject.SetActive( false );
        btnOk.transform.localPosition = new Vector3( 0, -116, 0 );
    }

    private async void refreshHeadIcon( string icon )
    {
        // Values longer than five characters load a remote picture fetched through
        // FacebookService. Shorter values are parsed as a number, so "7" loads photo_007 from the
        // head icon atlas, and a non-numeric short value makes Int32.Parse throw.
        if( icon.Length > 5 )
        {
            NetImgLoaderTask task = new NetImgLoaderTask( await FacebookService.RequestPictureAsync(), loadHeadIconBk );
            GameMain.Ins.RunTask( task );
        }
        else
        {
            int iconNo = Int32.Parse( icon );
            string path = "photo_" + string.Format( "{0:D3}", iconNo );
            headIcon.sprite = ResLoader.Instance.loadSprite( "HeadIconAtlase", path );
        }
    }

    private void loadHeadIconBk( object obj )
    {
        var texture = ( Sprite )obj;
        headIcon.sprite = texture;
    }
    private void onBtnEditorClick()
    {
        VideoMgr.Stuff.PlaySE( "click" );
        UIEngine.Stuff.Forward<RoleInfoEditPage>();
    }

    private void onBtnOkClick()
    {
        VideoMgr.Stuff.PlaySE( "close" );
        UIEngine.Stuff.Back();
    }
}
