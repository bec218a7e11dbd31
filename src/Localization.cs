/*
 * Keeps the current language code, loads that language's text table from Resources and turns keys
 * into display text. Reading or assigning language, or calling Get, can run LoadAndSelect, which
 * reads the list of language codes from Localization/Localization, records the chosen code's
 * position in mLanguageIndex, loads the table for that code and hands it to Set. Set stores the
 * table, saves the code in PlayerPrefs under Language and adds the code to mLanguages. Get prefers
 * the static data's MsgListTable, taking entry mLanguageIndex of each key's message list, and
 * otherwise uses the loaded table. SwitchLanguage raises LocalizationManager.OnLocalize at the end
 * so listeners can refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Text;
using System.Linq;
using UnityEngine.UI;

public static class Localization
{
    public enum LanguageType
    {
        ChineseSimplified,   //简体
        ChineseTraditional,  //繁体
        English,
    }

    /// <summary>
    /// Maps the current language code to the enum, and any code other than zh-Hans or zh-HMT, null
    /// included, gives English. Reading language here may load the table first.
    /// </summary>
    public static LanguageType GetCurrentLangageType()
    {
        LanguageType currentType = LanguageType.English;
        switch (language)
        {
            case "zh-Hans":
                currentType = LanguageType.ChineseSimplified;
                break;
            case "zh-HMT":
                currentType = LanguageType.ChineseTraditional;
                break;
            case "en":
                currentType = LanguageType.English;
                break;
            default:
                currentType = LanguageType.English;
                break;
        }
        return currentType;
    }
    private static ins mInstance;                           //本地化类实例
    public static ins instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new ins();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Get returns its argument unchanged, so instance.Get passes keys through without any lookup.
    /// </summary>
    public class ins
    {
        public string Get(string key)
        {
            return key;
        }
    }

    /// <summary>
    /// 语言类型
    /// </summary>
    public static string mLanguage;

    /// <summary>
    /// 语言类型
    /// </summary>
    public static string language
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage))
            {
                mLanguage = PlayerPrefs.GetString("Language", "en");
                LoadAndSelect(mLanguage);
            }
            return mLanguage;
        }
        set
        {
            if (value == "zh-Hans")
            {
                value = "en";
            }
            // The assignment takes effect only while no language is stored yet. Once mLanguage
            // holds a code, later assignments are ignored, which is why SwitchLanguage also writes
            // mLanguage and reloads directly.
            if (string.IsNullOrEmpty(mLanguage) && mLanguage != value)
            {
                mLanguage = value;
                LoadAndSelect(value);
            }
        }
    }

    /// <summary>
    /// 读取字典文件
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    static bool LoadDictionary(string value)
    {
        byte[] bytes = null;
        // The language list is reread whenever this flag is false, and Set clears it, so after
        // each successful load the next call reads Localization/Localization again. Each line is
        // one language code, and its position is the column index into the MsgListTable message
        // lists.
        if (!localizationHasBeenSet)
        {
            TextAsset asset = Resources.Load<TextAsset>("Localization/Localization");
            if (asset != null) bytes = asset.bytes;

            localizationHasBeenSet = true;

            ByteReader reader = new ByteReader(bytes);
            List<string> lines = new List<string>();

            while (reader.canRead)
            {
                string line = reader.ReadLine();
                if (line != null)
                    lines.Add(line);
            }
            mLanguages = new string[lines.Count];
            for (int i = 0; i < mLanguages.Length; i++)
            {
                mLanguages[i] = lines[i];
            }

        }
        // The loop does not stop at a match, so with duplicate lines the last one wins, and with
        // no match mLanguageIndex keeps its previous value. For example, if the third line is en,
        // loading en sets mLanguageIndex to 2.
        for (int i = 0; i < mLanguages.Length; i++)
        {
            if (value == mLanguages[i])
                mLanguageIndex = i;
        }
        if (string.IsNullOrEmpty(value)) return false;
        TextAsset txt = Resources.Load<TextAsset>("Localization/" + value);
        Debug.Log(txt != null);

        if (txt != null)
        {
            bytes = txt.bytes;

            if (bytes != null)
            {
                Set(value, bytes);
                return true;
            }
        }
        return false;
    }

    static bool LoadAndSelect(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            if (!LoadDictionary(value)) return false;
        }
        // Returns true whenever some table is loaded, even for an empty value. The saved choice is
        // deleted only when the value is empty and no table exists.
        if (mLocalDictionary.Count > 0) return true;
        if (string.IsNullOrEmpty(value)) PlayerPrefs.DeleteKey("Language");
        return false;
    }

    public static void Load(TextAsset asset)
    {
        ByteReader reader = new ByteReader(asset);
        Set(asset.name, reader.ReadDictionary());
    }

    public static void Set(string languageName, byte[] bytes)
    {
        ByteReader reader = new ByteReader(bytes);
        Set(languageName, reader.ReadDictionary());
    }

    static public bool localizationHasBeenSet = false;

    public static string[] mLanguages = null;

    public static Dictionary<string, string> mLocalDictionary = new Dictionary<string, string>();

    public static int mLanguageIndex = -1;

    /// <summary>
    /// Set the dictionary of localized values.
    /// </summary>
    public static void Set(string languageName, Dictionary<string, string> dictionary)
    {
        mLanguage = languageName;
        PlayerPrefs.SetString("Language", mLanguage);
        mLocalDictionary = dictionary;
        localizationHasBeenSet = false;

        if (mLanguages == null)
        {
            mLanguages = new string[] { languageName };
        }
        List<string> languageList = new List<string>();
        for (int i = 0; i < mLanguages.Length; i++)
        {
            languageList.Add(mLanguages[i]);
        }
        // Appends an unknown name so that mLanguages always lists the active language: for {"en"},
        // Set("zh-HMT") gives {"en", "zh-HMT"}. mLanguageIndex is not changed here.
        if (!languageList.Contains(languageName))
        {
            string[] copyString = new string[mLanguages.Length + 1];
            for (int i = 0; i < mLanguages.Length; i++)
            {
                copyString[i] = mLanguages[i];
            }
            copyString[mLanguages.Length] = languageName;
            mLanguages = copyString;
        }

    }

    /// <summary>
    /// Localize the specified value.
    /// </summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key)) return key;

        string value;

        if (!localizationHasBeenSet)
        {
            language = PlayerPrefs.GetString("Language", "en");
        }

        // During play the static table wins: when it contains the key, the local table is never
        // consulted. If mLanguageIndex is past the end of that key's list, the key itself is
        // returned.
        if (Application.isPlaying)
        {
            if (StuffObject<StaticData>.Stuff.MsgListTable != null && StuffObject<StaticData>.Stuff.MsgListTable.ContainsKey(key))
            {
                List<string> curLanguageTextList = StuffObject<StaticData>.Stuff.MsgListTable[key].msg;
                if (mLanguageIndex < curLanguageTextList.Count)
                {
                    return curLanguageTextList[mLanguageIndex];
                }
            }
            else if (mLocalDictionary.TryGetValue(key, out value))
            {
                return value;
            }
        }
        else
        {
            if (mLocalDictionary.TryGetValue(key, out value))
                return value;
        }
        return key;
    }

    /// <summary>
    /// Localize the specified value and format it.
    /// </summary>
    static public string Format(string key, params object[] parameters)
    {
        // string.Format throws FormatException when the text refers to more parameters than were
        // passed.
        return string.Format(Get(key), parameters);
    }

    /// <summary>
    /// Localization is now always enabled.
    /// </summary>
    [System.Obsolete("Localization is now always active. You no longer need to check this property.")]
    static public bool isActive { get { return true; } }

    /// <summary>
    /// Localization is now always enabled.
    /// </summary>
    [System.Obsolete("Use Localization.Get instead")]
    static public string Localize(string key) { return Get(key); }

    /// <summary>
    /// 切换语言
    /// </summary>
    public static void SwitchLanguage(string lan)
    {
        language = lan;
        mLanguage = lan;
        LoadAndSelect(lan);
        PlayerPrefs.SetString("Language", mLanguage);
        // Listeners run after the new table and the saved choice are in place, so they can reread
        // their text.
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize();
    }
}

public class LocalizationManager
{
    public delegate void GameVoidDelegate();
    public static GameVoidDelegate OnLocalize = null;

    public const string kUILayerName = "UI";

    //预设初始化
    public static void InitValue(LocalizationText txt)
    {
        // Sets a gray of 50/255 on each channel, a 160 by 30 size and the UI layer for a newly
        // created text element.
        txt.color = new Color(0x32 / 255f, 0x32 / 255f, 0x32 / 255f);
        txt.GetComponent<RectTransform>().sizeDelta = new Vector2(160, 30);
        txt.gameObject.layer = LayerMask.NameToLayer(kUILayerName);
    }
}
