/*
 * Drives the settings panel: sound and music toggles saved in PlayerPrefs, a language dropdown,
 * Facebook bind and unbind, a version label, logout, and a developer mode toggled by rapid taps on
 * the version button. Awake wires all listeners once. OnActive fills in the version, toggle states
 * and language list whenever the panel becomes active. OnNavigatedTo shows the developer guest-id
 * field and the Facebook bind state. Several buttons only play the click sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class SettingPage : Page
{
    public Button btnClose;
    public Toggle toggleSE;
    public Toggle toggleMusic;
    public Button btnRules;
    public Dropdown dropDownLeague;
    public Button btnFBLogin;
    public LocalizationText fbBind;
    public Button btnGoogleLogin;
    public Button btnPraise;
    public Button btnSolroriaLogin;
    public Text textUID;
    public Text textVersion;
    public InputField guidInputField;
    public Button btnQuitGame;
    public Button btnAnnouce;

    private void Awake()
    {
        btnClose.onClick.AddListener(onClloseClick);
        toggleSE.onValueChanged.AddListener(onSeClick);
        toggleMusic.onValueChanged.AddListener(onMusicClick);
        btnRules.onClick.AddListener(onRulesClick);
        btnFBLogin.onClick.AddListener(onFBLoginClick);
        btnGoogleLogin.onClick.AddListener(onGoogleLoginClick);
        btnSolroriaLogin.onClick.AddListener(onSolroriaLoginClick);
        btnPraise.onClick.AddListener(onPraiseClick);
        dropDownLeague.onValueChanged.AddListener(onLeagueSelect);
        btnQuitGame.onClick.AddListener(onQuitGameClick);
        btnAnnouce.onClick.AddListener(onAnnouceClick);

    }

    /// <summary>
    /// Plays the panel animation, then fills the UID, version, toggles and language list.
    /// </summary>
    protected override void OnActive()
    {
        GetComponent<Animation>().Play();
        textUID.text = "UID:" + StuffObject<GameInfo>.Stuff.roleData._id;
        string version = GameManifestManager.Get("version", "100");
        string build = GameManifestManager.Get("build", "100");
        string configVersion = "local";
        if(StuffObject<RemoteConfManager>.Stuff.Conf!=null)
        {
            configVersion = StuffObject<RemoteConfManager>.Stuff.Conf.TryGet("staticDataVersion", "null");
        }

        // Label format is "v" + version + "." + build + "." + config version. It falls back to
        // "100" and "local" when no manifest value or remote config exists.
        textVersion.text = "v" + version + "." + build + "." + configVersion;

        // The toggles are inverted: on means muted. Setting isOn to a new value raises
        // onValueChanged, which runs onMusicClick and writes the same setting back.
        if (PlayerPrefs.GetString("musicSetting", "on") == "on")
        {
            toggleMusic.isOn = false;
        }
        else
        {
            toggleMusic.isOn = true;
        }


        if (PlayerPrefs.GetString("seSetting", "on") == "on")
        {
            toggleSE.isOn = false;
        }
        else
        {
            toggleSE.isOn = true;
        }

        // If the current language is not in mLanguages, the dropdown falls back to index 0.
        int selectIndex = 0;
        List<string> leagues = new List<string>();
        for (int i = 0; i < Localization.mLanguages.Length; i++)
        {
            leagues.Add(Localization.Get(Localization.mLanguages[i]));
            if (Localization.mLanguage == Localization.mLanguages[i])
            {
                selectIndex = i;
            }
        }
        UpdateLeagueItem(leagues, selectIndex);
    }

    /// <summary>
    /// Rebuilds the dropdown options and sets the caption directly. shwoIndex must be a valid index
    /// into leagues. Setting value to a different index raises onValueChanged and so runs
    /// onLeagueSelect.
    /// </summary>
    private void UpdateLeagueItem(List<string> leagues, int shwoIndex)
    {
        dropDownLeague.options.Clear();
        for (int i = 0; i < leagues.Count; i++)
        {
            var op = new Dropdown.OptionData();
            op.text = leagues[i];
            dropDownLeague.options.Add(op);
        }
        dropDownLeague.value = shwoIndex;
        dropDownLeague.captionText.text = leagues[shwoIndex];
    }


    public override void OnNavigatedTo()
    {
        // Developer mode shows the stored or newly created guest id in an input field.
        if (StuffObject<GameStatus>.Stuff.developer)
        {
            guidInputField.gameObject.SetActive(true);
            string id = SolroriaLoginUtil.LoadOrCreateGuestId();
            guidInputField.text = id;
        }
        else
        {
            guidInputField.gameObject.SetActive(false);
        }

        if (BindService.IsAlreadyBindFB)
        {
            // Sets both the text and KeyString so the label matches the current bind state.
            fbBind.text = Localization.Get("PI_UNBIND");
            fbBind.KeyString = "PI_UNBIND";
            btnFBLogin.gameObject.SetActive(false);
        }
        else
        {
            fbBind.text = Localization.Get("PI_BIND");
            fbBind.KeyString = "PI_BIND";
            btnFBLogin.gameObject.SetActive(true);
        }
    }

    private void initLeagueDropDown()
    {
    }

    private void onSeClick(bool isOn)
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // isOn means the sound is off, so "off" is saved and the effect sound is muted.
        if (isOn)
        {
            PlayerPrefs.SetString("seSetting", "off");
            StuffObject<VideoMgr>.Stuff.offSe();
        }
        else
        {
            PlayerPrefs.SetString("seSetting", "on");
            StuffObject<VideoMgr>.Stuff.onSe();
        }
    }

    private void onMusicClick(bool isOn)
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Same inverted rule as the sound toggle, applied to music.
        if (isOn)
        {
            PlayerPrefs.SetString("musicSetting", "off");
            StuffObject<VideoMgr>.Stuff.offMusic();
        }
        else
        {
            PlayerPrefs.SetString("musicSetting", "on");
            StuffObject<VideoMgr>.Stuff.onMusic();
        }
    }

    private void onRulesClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<RuleInfoNewPage>("PI_RULE_INFO");
    }
    private void onFBLoginClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Binds when not yet bound, otherwise unbinds. The statistic is sent without waiting for
        // either call to finish.
        if (!BindService.IsAlreadyBindFB)
        {
            BindFBAsync();
        }
        else
        {
            UnbindFBAsync();
        }
        Util.SendStatistics("SettingPageFbBind");

    }

    private async void BindFBAsync()
    {
        await BindService.BindFaceBookAsync();
        // Reruns OnNavigatedTo so the label and button show the new bind state.
        OnNavigatedTo();
    }

    private async void UnbindFBAsync()
    {
        try
        {
            await BindService.UnbindFaceBookAsync();
        }
        catch (Exception ex)
        {
            // Any exception from unbinding appears as a confirm-only dialog with its message.
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", ex.Message, null);
        }
    }

    private async void unBind()
    {

    }
    private void onGoogleLoginClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
    }

    private void onPraiseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
    }

    private void onSolroriaLoginClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
    }

    private void onAnnouceClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        StuffObject<UIEngine>.Stuff.Forward<AnnounceBoardPage>();
    }

    private void onLeagueSelect(int index)
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Switches language first so the names added below are localized in the new language.
        Localization.SwitchLanguage(Localization.mLanguages[index]);
        List<string> leagues = new List<string>();
        for (int i = 0; i < Localization.mLanguages.Length; i++)
        {
            leagues.Add(Localization.Get(Localization.mLanguages[i]));
        }
        UpdateLeagueItem(leagues, index);
        // The event name uses the language's name in the newly selected language.
        Util.SendStatistics("Leagues_" + leagues[index]);
    }

    public void onClloseClick()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("close");
        StuffObject<UIEngine>.Stuff.Back();
    }

    /// <summary>
    /// Zero means no earlier tap has been recorded.
    /// </summary>
    private float lastClickTime = 0;
    private int count = 0;

    /// <summary>
    /// Counts taps that come within 0.5 s of the previous one, and a slower tap restarts the count
    /// at 1. Reaching 10 toggles developer mode and resets the count to 0. For example, a first tap
    /// sets 1 and nine quick taps after it reach 10.
    /// </summary>
    public void OnVersionButton()
    {
        Debug.Log(count);
        float time = Time.time;
        if (lastClickTime == 0)
        {
            count = 1;
            lastClickTime = time;
            return;
        }    
        float second = time - lastClickTime;
        Debug.Log(second);
        lastClickTime = time;
        if (second <= 0.5f)
        {
            count++;
            if (count >= 10)
            {
                count = 0;
                OpenDeveloperMode();
            }
        }
        else
        {
            count = 1;
        }
    }

    void OpenDeveloperMode()
    {
        // Flips GameStatus.developer and confirms with a dialog. The guest-id field follows on the
        // next OnNavigatedTo.
        if (!StuffObject<GameStatus>.Stuff.developer)
        {
            StuffObject<GameStatus>.Stuff.developer = true;
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "Now in developer mode");
        }
        else
        {
            StuffObject<GameStatus>.Stuff.developer = false;
            Util.Dialog(DialogStyle.DS_ConfirmOnly, "", "dev mode closed");
        }
    }
    void onQuitGameClick()
    {
        Util.Dialog(DialogStyle.DS_ConfirmCancel, "", Localization.Get("PI_LOGOUT"), (res) =>
        {
            // Only the "ok" result logs out. Cancelling does nothing.
            if (res == "ok")
            {
                GameService.GotoLoginPageAndCleanData();
            }
        }, true, "PI_LOGOUT_BTN", "PI_COMMON_CANCEL_B", true);
    }

    public void OnBtnPrivacty()
    {
        StuffObject<VideoMgr>.Stuff.PlaySE("click");
        // Opens the privacy page in the external browser.
        Application.OpenURL("http://game.example/privacy");
    }
}
