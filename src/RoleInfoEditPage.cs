/*
 * Lets a player edit an existing role's name, head icon and alliance, and bind or unbind Facebook.
 * Each time the page is shown, it reloads the current values from GameInfo and rebuilds the icon
 * list, with an extra Facebook entry at position 0 when an account is bound. It then selects the
 * current icon and alliance. OK repeats the role creation name checks and sends name, icon and
 * union to the server before going back. The icon sent is the icon number, or the encoded Facebook
 * picture URL when icon 0 is chosen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Text.RegularExpressions;

public class RoleInfoEditPage : Page
{
    public Button btnBack;
    public Image icon;
    public InputField namInput;
    public UILoopList uiList;
    public Button btnOk;
    public Button btnFB;
    public Text defaultInput;

    public Image unionIcon;
    public Text unionName;
    public Button btnSelectUnion;
    public GameObject goSelectUnion;
    public UILoopList unionList;
    public Button btnHideUnion;

    private int selectIconId = 1;
    private int selectUnionId = 1;
    private string fbIconUrl = "";
    void Start()
    {
        // Listeners are added once here, while both lists are rebuilt on every OnNavigatedTo.
        btnBack.onClick.AddListener(onClloseClick);

        btnOk.onClick.AddListener(onOkCLick);
        btnFB.onClick.AddListener(onFbClick);

        btnSelectUnion.onClick.AddListener(onSelectUnionClick);
        btnHideUnion.onClick.AddListener(onHideUnionClick);
    }

    public override void OnNavigatedTo()
    {
        defaultInput.text = GameInfo.Stuff.roleData.name;
        namInput.text = GameInfo.Stuff.roleData.name;

        // A stored icon longer than five characters is treated as a picture URL and maps to entry
        // 0; anything shorter must parse as an icon number, or int.Parse throws.
        if (GameInfo.Stuff.roleData.Icon.Length > 5)
        {
            selectIconId = 0;
            getFbIcon();
        }
        else
        {
            selectIconId = int.Parse(GameInfo.Stuff.roleData.Icon);
            string photoPath = "photo_" + string.Format("{0:D3}", selectIconId);
            UnityEngine.Debug.Log(photoPath);
            icon.sprite = Single<ResLoader>.Instance.loadSprite("HeadIconAtlase", photoPath);
        }

        uiList.onSelectedEvent = OnExchangeSelectedEventHandler;

        List<RoleHeadIcon> infos = new List<RoleHeadIcon>();
        // With Facebook bound, entry 0 comes first and list position equals icon number; without
        // it, position is icon number minus 1. Example: icon 5 sits at position 5 when bound and
        // at 4 when not.
        if (BindService.IsAlreadyBindFB)
        {
            RoleHeadIcon hi = new RoleHeadIcon();
            hi.index = 0;
            infos.Add(hi);
        }
        for (int i = 0; i < 44; i++)
        {
            RoleHeadIcon hi = new RoleHeadIcon();
            hi.index = i + 1;
            infos.Add(hi);
        }

        uiList.Data(infos);

        // This branch applies that position offset so the stored icon is the one selected.
        if (BindService.IsAlreadyBindFB)
            uiList.SetSelectedIndex(selectIconId);
        else
            uiList.SetSelectedIndex(selectIconId - 1);

        selectUnionId = GameInfo.Stuff.roleData.union;
        unionList.onSelectedEvent = OnSelectedUnionEventHandler;

        List<AllianceRow> rows = StuffObject<StaticData>.Stuff.AllianceTable.RowList;
        unionList.Data(rows);
        // The stored union id is looked up in the table; the row found drives both the list
        // selection and the preview.
        int unionIndex = rows.FindIndex(r => r.id == selectUnionId);
        unionList.SetSelectedIndex(unionIndex);

        selectUnionIcon(rows[unionIndex]);
    }

    void OnExchangeSelectedEventHandler(UILoopItem item)
    {
        int index = (item.GetData() as RoleHeadIcon).index;
        selectIconId = index;
        // Index 0 leaves selectIconId at 0 and fetches the Facebook picture, whose URL onOkCLick
        // later sends.
        if (index == 0)
        {
            getFbIcon();
            return;
        }
        string photoPath = "photo_" + string.Format("{0:D3}", index);
        icon.sprite = Single<ResLoader>.Instance.loadSprite("HeadIconAtlase", photoPath);
    }

    private async void getFbIcon()
    {
        // The URL is stored before loading because onOkCLick sends fbIconUrl whenever icon 0 is
        // chosen; the sprite arrives later through loadHeadIconBk.
        fbIconUrl = await FacebookService.RequestPictureAsync();
        NetImgLoaderTask img = new NetImgLoaderTask(fbIconUrl, loadHeadIconBk);
        GameMain.Ins.RunTask(img);
    }
    private void loadHeadIconBk(object obj)
    {
        Sprite sp = (Sprite)obj;
        icon.sprite = sp;
    }
    void OnSelectedUnionEventHandler(UILoopItem item)
    {
        AllianceRow row = item.GetData() as AllianceRow;
        selectUnionIcon(row);
    }

    void selectUnionIcon(AllianceRow ar)
    {
        selectUnionId = ar.id;

        string photoPath = ar.logo;
        unionIcon.sprite = Single<ResLoader>.Instance.loadSprite("UnionIconAtlase", photoPath);
        unionName.text = ar.name[Localization.mLanguageIndex];

        goSelectUnion.SetActive(false);
    }
    void onSelectUnionClick()
    {
        goSelectUnion.SetActive(true);
    }
    void onHideUnionClick()
    {
        goSelectUnion.SetActive(false);
    }

    async void onOkCLick()
    {
        VideoMgr.Stuff.PlaySE("click");
        {
            if (string.IsNullOrEmpty(namInput.text))
            {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_WARRING"), null);
                return;
            }

            // Same rules as role creation: 2 to 16 characters, none of the listed punctuation,
            // nothing the keyword filter finds.
            if (namInput.text.Length > 16 || namInput.text.Length < 2)
            {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_WARRING"), null);
                return;
            }

            string pattern = @"[`~!@#$^&*()=|{}':;',\[\].<>/?~！@#￥……&*（）——|{}【】‘；：”“'。，、？]";
            if (new Regex(pattern).IsMatch(namInput.text) == true)
            {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_ILLEGAL"), null);
                return;
            }

            if(KeyWordFilter.Instance().Find(namInput.text))
            {
                Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_ILLEGAL"), null);
                return;
            }

            var extra = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(namInput.text))
            {
                extra["name"] = GameInfo.Stuff.roleData.name;
            }
            else
            {
                extra["name"] = namInput.text;
            }

            // Icon 0 sends the encoded fbIconUrl set by getFbIcon; any other icon sends its number
            // as a string.
            extra["icon"] = selectIconId == 0 ? Util.encodeUrl(fbIconUrl) : selectIconId.ToString();
            extra["union"] = selectUnionId.ToString();
            // The page goes back only after the server accepts the edit.
            await NetworkManager.Stuff.RequestMustSuccessAsync<int>((int)GameHttp.RoleEdit, extra);
            StuffObject<UIEngine>.Stuff.Back();
        }
    }

    void onFbClick()
    {
        VideoMgr.Stuff.PlaySE("click");
        {
            // Toggles the binding: unbound starts a bind, bound starts an unbind. Neither call
            // rebuilds the icon list; that happens on the next OnNavigatedTo.
            if (!BindService.IsAlreadyBindFB)
            {
                BindFBAsync();
                return;
            }
            UnbindFBAsync();
        }
    }
    /// <summary>
    /// A failure shows the exception message in a dialog instead of escaping this async void
    /// method.
    /// </summary>
    private async void BindFBAsync()
    {
        try
        {
            await BindService.BindFaceBookAsync();
        }
        catch (Exception ex)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", ex.Message, null);
        }
    }

    private async void UnbindFBAsync()
    {
        try
        {
            await BindService.UnbindFaceBookAsync();
        }
        catch (Exception ex)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", ex.Message, null);
        }

    }
    /// <summary>
    /// Plays the close sound and goes back without sending any of the edits.
    /// </summary>
    void onClloseClick()
    {
        VideoMgr.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }
}
