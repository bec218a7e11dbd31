/*
 * Builds the role creation screen: a default guest name from the device id, a list of 44 head
 * icons, and a list of alliances from static data. Each selection updates the preview and the
 * chosen id. Continue checks the name's length, punctuation and keyword filter. When Facebook is
 * bound, it asks whether to use the Facebook picture. It then sends name, icon and union to the
 * server and enters the main page with the new role.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class RoleCreatPage : Page
{
    public Image icon;
    public InputField namInput;
    public UILoopList uiList;
    public Button btnContinue;
    public Text defaultInput;

    public Image unionIcon;
    public Text unionName;
    public Button btnSelectUnion;
    public GameObject goSelectUnion;
    public UILoopList unionList;

    private int selectIconId = 1;
    private int selectUnionId = 1;
    void Start()
    {
        string devId = SystemInfo.deviceUniqueIdentifier;
        // Takes six characters starting seven from the end of the device id; for a 10-character id
        // that is Substring(3, 6), characters 3 through 8. The id must be at least 7 characters
        // long or Substring throws.
        defaultInput.text = "GUEST"+devId.Substring(devId.Length-7,6);
        namInput.text = "GUEST"+devId.Substring(devId.Length-7,6);
        btnContinue.onClick.AddListener(onContinueCLick);

        uiList.onSelectedEvent = OnExchangeSelectedEventHandler;

        List<RoleHeadIcon> infos = new List<RoleHeadIcon>();
        // Icon numbers run 1 to 44 here, and index 0, the Facebook picture, is not added on this
        // page, so list position p holds icon p+1.
        for (int i = 0; i < 44; i++)
        {
            RoleHeadIcon hi = new RoleHeadIcon();
            hi.index = i + 1;
            infos.Add(hi);
        }

        uiList.Data(infos);
        // Position 0 is icon 1, which matches the selectIconId default.
        uiList.SetSelectedIndex(0);



        btnSelectUnion.onClick.AddListener(onSelectUnionClick);
        

        unionList.onSelectedEvent = OnSelectedUnionEventHandler;

        List<AllianceRow> rows = StuffObject<StaticData>.Stuff.AllianceTable.RowList;
        unionList.Data(rows);
        unionList.SetSelectedIndex(0);

        // Shows the first alliance directly so the preview matches the list's initial selection;
        // rows must not be empty or rows[0] throws.
        selectUnionIcon(rows[0]);
    }
    private IEnumerator yieldToSelect()
    {
        yield return new WaitForSeconds(.1f);
        uiList.SetSelectedIndex(1);
    }
    void OnExchangeSelectedEventHandler(UILoopItem item)
    {
        int index = (item.GetData() as RoleHeadIcon).index;
        selectIconId = index;
        string photoPath = "photo_" + string.Format("{0:D3}", index);
        // The same "photo_NNN" naming as RoleCreatItem keeps the preview in step with the list
        // cell.
        icon.sprite = Single<ResLoader>.Instance.loadSprite("HeadIconAtlase", photoPath);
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
        // When the language index is -1, one Localization.Get call is made before the index is
        // used to pick from ar.name.
        if (Localization.mLanguageIndex == -1)
            Localization.Get("PI_OK");
        unionName.text = ar.name[Localization.mLanguageIndex];

        goSelectUnion.SetActive(false);
    }
    void onSelectUnionClick()
    {
        goSelectUnion.SetActive(true);
    }

    async void onContinueCLick()
    {

        if (string.IsNullOrEmpty(namInput.text))
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_WARRING"), null);
            return;
        }

        // Length counts UTF-16 chars, so accepted names have 2 to 16 of them; an empty name is
        // already caught above with the same message.
        if (namInput.text.Length > 16 || namInput.text.Length < 2)
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_WARRING"), null);
            return;
        }

        // Any single character from this set, ASCII or full-width punctuation, rejects the name.
        string pattern = @"[`~!@#$^&*()=|{}':;',\[\].<>/?~！@#￥……&*（）——|{}【】‘；：”“'。，、？]";
        if (new Regex(pattern).IsMatch(namInput.text))
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_ILLEGAL"), null);
            return;
        }

        if(KeyWordFilter.Instance().Find(namInput.text))
        {
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", Localization.Get("PI_NAME_LENGTH_ILLEGAL"), null);
            return;
        }

        // With a bound Facebook account the choice moves into the dialog callback: "ok" uses the
        // Facebook picture URL as the icon, and any other result uses the selected icon number.
        if(BindService.IsAlreadyBindFB )
        {
            string langStr = Localization.Get("PI_USE_FB_HEADICON");

            Util.Dialog(DialogStyle.DS_ConfirmCancel, "", langStr, delegate(string result)
            {
                if (result == "ok")
                {
                    useFbHeadIconCreat();
                    return;
                }
                else
                {
                    creatRole(selectIconId.ToString());
                    return;
                }
            });
        }else
        {
            creatRole(selectIconId.ToString());
        }
    }

    async void useFbHeadIconCreat()
    {
        string iconURL = "";
        iconURL = await FacebookService.RequestPictureAsync();
        // The icon field carries either a number string or this encoded picture URL.
        iconURL = Util.encodeUrl(iconURL);
        creatRole(iconURL);
    }

    async void creatRole(string icon)
    {
        var extra = new Dictionary<string, string>();
        extra["name"] = namInput.text;
        extra["icon"] = icon;
        extra["union"] = selectUnionId.ToString();
        // On success the returned role goes straight to the main page.
        RoleInfo result = await NetworkManager.Stuff.RequestMustSuccessAsync<RoleInfo>((int)GameHttp.RoleCreat, extra);
        GameService.GotoMainPageWithRole(result);
    }

    public override bool OnGlobleBack()
    {
        return true;
    }

}
