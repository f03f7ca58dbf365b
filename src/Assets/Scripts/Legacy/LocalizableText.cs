/*
 * Loads a JSON translations table from Resources once into static state, then fills each
 * instance's Text or TextMesh with the entry for its LocationKey in the current language. initJSON
 * must run before getCurrentLanguage, because the Languages list that getCurrentLanguage searches
 * is only built there. Any language other than English switches the font to roboto-medium, and
 * Text components are also set to shrink to fit. setCurrentLanguage saves the choice and then
 * re-initialises the save, saga-map dialog and achievement managers.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizableText : MonoBehaviour
{
    static string CURRENT_LANGUAGE = "CURRENT_LANGUAGE";
    private static JSONNode _translationData = null;
    /// <summary>
    /// Built in initJSON from SystemLanguage names ("English", "Russian"), and these same strings
    /// are used as column keys inside each JSON entry.
    /// </summary>
    public static List<string> Languages;
    static string _jsonPath = "UI/Localization/translations";
    /// <summary>
    /// Refreshed by initJSON and by every getLocalTextAt call; getEnglishTextOf and localizeFont
    /// read whatever value was set last.
    /// </summary>
    static string _languageKey = "English";
    // The key for this text in the json file
    public string LocationKey = "";

    public static string getCurrentLanguage()
    {
        string res = UnityEngine.SystemLanguage.English.ToString();
        // A system language that is not in Languages, such as French, falls back to "English".
        if( Languages.IndexOf(UnityEngine.Application.systemLanguage.ToString()) < 0 )
        {
            res = UnityEngine.SystemLanguage.English.ToString();
        }
        else
        {
            res = Application.systemLanguage.ToString();
        }

        // The stored value is looked up under the CURRENT_LANGUAGE key, with the detected language
        // passed alongside it.
        return DataMaskManager.GetDecryptedString(CURRENT_LANGUAGE, res);
    }
    public static void setCurrentLanguage(string lang)
    {
        DataMaskManager.SetEncryptedString(CURRENT_LANGUAGE, lang);
        PlayerPrefs.Save();

        //  Reset dependent managers
        SaveManager.Instance.init();
        SagaMapManager.Instance.initLevelDialogs();
        AchievementManager.Instance.init();
    }

    Text _localText;
    TextMesh _localTextMesh;
    /// <summary>
    /// Loads the table in Awake so the static data exists before any instance's Start asks for
    /// text.
    /// </summary>
    void Awake()
    {
        initJSON();
        _localText = gameObject.GetComponent<Text>();
        _localTextMesh = gameObject.GetComponent<TextMesh>();
    }

    // Use this for initialization
    void Start()
    {
        if (_localText != null)
        {
            if(_languageKey != UnityEngine.SystemLanguage.English.ToString())
            {
                _localText.resizeTextForBestFit = true;
                _localText.horizontalOverflow = HorizontalWrapMode.Wrap;
                // Capping best fit at the authored font size means longer translations can shrink
                // but never grow past the original size.
                _localText.resizeTextMaxSize = _localText.fontSize;
                _localText.font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
            }
            
            _localText.text = getLocalTextAt(LocationKey);
        }
        if (_localTextMesh != null)
        {
            if (_languageKey != UnityEngine.SystemLanguage.English.ToString())
            {
                Font font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
                _localTextMesh.font = font;
                _localTextMesh.GetComponent<Renderer>().sharedMaterial = font.material;
            }

            _localTextMesh.text = getLocalTextAt(LocationKey);
        }
    }

    public static void initJSON()
    {
        if (_translationData == null)
        {
            // TextAsset.ToString returns the asset's text, which is parsed into one array of
            // entries.
            _translationData = JSON.Parse(Resources.Load(_jsonPath).ToString());
            Languages = new List<string>();
            Languages.Add(UnityEngine.SystemLanguage.English.ToString());
            Languages.Add(UnityEngine.SystemLanguage.Russian.ToString());
            // Set only after Languages exists, because getCurrentLanguage searches that list.
            _languageKey = getCurrentLanguage();
        }
    }

    public static string getLocalTextAt(string key)
    {
        if(_translationData == null)
        {
            initJSON();
        }

        _languageKey = getCurrentLanguage();
        // Linear scan where the first entry whose "key" matches wins, so later duplicates are
        // ignored.
        foreach (JSONNode entry in _translationData.AsArray)
        {
            if (entry["key"].Value == key)
            {
                // Turns the literal two-character sequence backslash-n in the JSON into a real
                // line break.
                return (entry[_languageKey].Value).Replace("\\n","\n");
            }
        }
        // A missing key shows up on screen instead of failing; for example, "menu_play" with no
        // entry becomes "menu_play is null".
        return key + " is null";
    }

    /// <summary>
    /// Reverse lookup from a translated string back to its English text; in English, or when
    /// nothing matches, the input is returned unchanged.
    /// </summary>
    public static string getEnglishTextOf(string translated)
    {
        if (_translationData == null)
        {
            initJSON();
        }

        if (_languageKey != UnityEngine.SystemLanguage.English.ToString())
        {
            foreach (JSONNode entry in _translationData.AsArray)
            {
                if (entry[_languageKey].Value == translated)
                {
                    return (entry[UnityEngine.SystemLanguage.English.ToString()].Value).Replace("\\n", "\n");
                }
            }
        }

        return translated;
    }

    /// <summary>
    /// Applies the same font and best-fit changes as Start to another object without touching its
    /// text; LocalizableFont calls this from its Start.
    /// </summary>
    public static void localizeFont(GameObject other)
    {
        Text localText = other.GetComponent<Text>();
        TextMesh localTextMesh = other.GetComponent<TextMesh>();
        if (localText != null)
        {
            if (_languageKey != UnityEngine.SystemLanguage.English.ToString())
            {
                localText.resizeTextForBestFit = true;
                localText.horizontalOverflow = HorizontalWrapMode.Wrap;
                localText.resizeTextMaxSize = localText.fontSize;
                localText.font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
            }
        }
        if (localTextMesh != null)
        {
            if (_languageKey != UnityEngine.SystemLanguage.English.ToString())
            {
                Font font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
                localTextMesh.font = font;
                localTextMesh.GetComponent<Renderer>().sharedMaterial = font.material;
            }
        }
    }

	// Update is called once per frame
	void Update ()
    {
	    
	}
}
