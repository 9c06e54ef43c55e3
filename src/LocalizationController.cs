/*
 * Loads per-language string tables from bundled JSON text assets and overlays rows from a
 * tab-separated "languagePatch" config script. It answers key lookups for UI components through a
 * scene-wide singleton. Startup through loadConfiguration picks a language in this order: a saved
 * PlayerPrefs choice, then the device language, then the first supported language. setLanguage
 * rebuilds currentLanguageDictionary and posts "LanguageDidChange", which UI observers use to
 * refresh. Keys are stored lowercased; on PC builds a "__desktop" variant of a key wins when
 * present, and misses fall back to English outside development builds. The class also maps
 * languages to fonts, layout direction, language codes and CultureInfo for date formatting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Text;

using Ellavex;

public class LocalizationController : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by the instance getter and reused after that.
    /// </summary>
    private static LocalizationController sharedInstance = null;
    
    public string configID = "config";
	public GoogleDocUri[] configGoogleDocIDs;
    /// <summary>
    /// The English table, also returned for any language that has no entry in jsonFiles.
    /// </summary>
    public TextAsset   englishJSON;

    /// <summary>
    /// Searched in order, and the first entry whose language matches is used.
    /// </summary>
    public JSONForLanguage[] jsonFiles;
    public string configurationUrl;
    
    /// <summary>
    /// Gates loadLanguage and patchLanguage; element 0 is the last-resort startup language, so the
    /// list must not be empty.
    /// </summary>
    public List<SystemLanguage> supportedLanguages = new List<SystemLanguage>();
    public SystemLanguage currentLanguage;

    /// <summary>
    /// Keys are lowercased. Values are decoder objects or patch strings and are read back with 'as
    /// string', so a non-string value reads as null.
    /// </summary>
    Dictionary<string, object> currentLanguageDictionary = new Dictionary<string, object>();

    public Font interfaceFont;
    /// <summary>
    /// Keyed by the language's enum name (for example "Japanese"); filled from fontsForLanguages in
    /// loadSystemLanguage.
    /// </summary>
    Dictionary<string, Font> fontMap = new Dictionary<string, Font>();
    
    /// <summary>
    /// Lowercase keys that precacheFontGlyphs walks; cleared when the current table reloads and
    /// appended to by every patch line.
    /// </summary>
    List<string> allKeys = new List<string>();

    /// <summary>
    /// Reset by setLanguage: RightToLeft for Arabic, LeftToRight for every other language.
    /// </summary>
    public LocalizedLanguageDirection fontDirection = LocalizedLanguageDirection.LeftToRight;
    public List<FontForLanguage> fontsForLanguages = new List<FontForLanguage>();

    public string configurationName
    {
        get { return "localization"; }
    }

    /// <summary>
    /// Startup entry point; it only runs the language selection in loadSystemLanguage.
    /// </summary>
    public void loadConfiguration()
    {
        loadSystemLanguage();
    }

    /// <summary>
    /// Looks up the controller with FindObjectOfType on first use. If none exists it logs and
    /// returns null, and the static helpers below would then dereference null, so a controller must
    /// be in the scene before they are called.
    /// </summary>
    public static LocalizationController instance
    {
        get
        {
            if(sharedInstance == null)
            {
                sharedInstance = FindObjectOfType<LocalizationController>();
                if (sharedInstance == null)
                {
                    MDebug.LogError("Could not locate a LocalizationController object. You have to have exactly one LocalizationController in the scene.");
                    return null;
                }
            }
            return sharedInstance;
        }
    }

    public static LocalizedLanguageDirection layoutDirection()
    {
        return instance.fontDirection;
    }

    public static Font currentFont()
    {
        return instance.interfaceFont;
    }

    /// <summary>
    /// Until loadSystemLanguage has filled fontMap, every language gets interfaceFont.
    /// </summary>
    public static Font fontForLanguage(SystemLanguage language)
    {
        if (instance.fontMap.ContainsKey(language.ToString()))
            return instance.fontMap[language.ToString()];

        return instance.interfaceFont;
    }

    public static string stringForKeyInLanguage(string key, SystemLanguage language)
    {
        return instance.stringInLanguage(key, language);
    }

    /// <summary>
    /// Builds a fresh table for the language on every call by decoding its JSON and applying the
    /// patch, so it costs a full load and never touches the current table. On PC it first tries key
    /// + "__desktop" recursively; the recursion stops because that key ends in the suffix. For
    /// example, "Play" tries "play__desktop" first and returns "play" only if the suffixed key is
    /// empty or missing.
    /// </summary>
    public string stringInLanguage(string key, SystemLanguage language)
    {
        if (!key.ToLower().EndsWith("__desktop") && EnvironmentController.isPCversion())
        {
            // If there is a "__desktop" version override, use that instead
            string desktopKey = stringInLanguage(key + "__desktop", language);
            if (!string.IsNullOrEmpty(desktopKey))
            {
                return desktopKey;
            }
        }

        Dictionary<string, object> testDictionary = new Dictionary<string, object>();

        // Only a scratch table is filled here; loadLanguage leaves allKeys and the language-change
        // notification alone for it.
        loadLanguage(language, testDictionary);
        // The patch is applied after the JSON load, so a patch row replaces the JSON value for the
        // same key.
        checkForPatchOnLanguage(language, testDictionary);

        object val = null;

        if (language == SystemLanguage.Arabic && testDictionary.TryGetValue(key.ToLower(), out val))
        {
            return ArabicSupport.ArabicFixer.Fix(val as string);
        }

        if (testDictionary.TryGetValue(key.ToLower(), out val))
        {
            return val as string;
        }

        return null;
    }

    /// <summary>
    /// Never returns null: a missing key gives string.Empty. In Arabic the replacements run after
    /// ArabicFixer.Fix, so they match the markers as "&gt;br&lt;", "&gt;goldopen&lt;" and
    /// "&gt;goldclose&lt;". The gold markers are removed, which means Arabic text is never
    /// colorized by LocalizedUIText.
    /// </summary>
    public static string stringForKey(string key)
    {
        if (instance.currentLanguage == SystemLanguage.Arabic)
        {
            string s = stringForLowercaseKey(key.ToLower());
            if (s == null)
            {
                return string.Empty;
            }
            s = ArabicSupport.ArabicFixer.Fix(s);
            s = s.Replace(">br<", Environment.NewLine);
            s = s.Replace(">goldopen<", string.Empty);
            s = s.Replace(">goldclose<", string.Empty);
            return s.Replace(">١<", "<1>");
        }

        string str = stringForLowercaseKey(key.ToLower());
        if (str == null)
        {
            return string.Empty;
        }
        // Outside Arabic only "<br>" is converted here; the gold markers and "<1>" are left for
        // LocalizedUIText to handle.
        return str.Replace("<br>", Environment.NewLine);
    }

    /// <summary>
    /// Expects an already lowercased key. It checks the desktop variant on PC, then the current
    /// table. On a miss in a non-development build it reloads the English table through
    /// stringForKeyInLanguage, which repeats a full decode for every missing key. In development
    /// builds a miss returns null.
    /// </summary>
    public static string stringForLowercaseKey(string lowerKey)
    {
        if (!lowerKey.EndsWith("__desktop") && EnvironmentController.isPCversion())
        {
            // If there is a "__desktop" version override, use that instead
            string desktopKey = stringForLowercaseKey(lowerKey + "__desktop");
            if (!string.IsNullOrEmpty(desktopKey))
            {
                return desktopKey;
            }   
        }

        object val = null;
        
        if (instance.currentLanguageDictionary.TryGetValue(lowerKey, out val))
        {
            return val as string;
        }

        // Trap to English here.
        if (!EnvironmentController.boolForKey("developmentBuild"))
        {
            return stringForKeyInLanguage(lowerKey, SystemLanguage.English);
        }

        return null;
    }

    public bool languageIsSupported(SystemLanguage language)
    {
        if (supportedLanguages.Contains(language))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills fontMap before choosing a language. Each branch starts precacheFontGlyphs only after
    /// setLanguage, because setLanguage calls StopAllCoroutines and would cancel a coroutine
    /// started earlier.
    /// </summary>
    void loadSystemLanguage()
    {
        for (int i = 0; i < fontsForLanguages.Count; i++)
        {
            MDebug.Log("font map: " + fontsForLanguages[i].language.ToString());
            fontMap[fontsForLanguages[i].language.ToString()] = fontsForLanguages[i].font;
        }

        // The saved value is the enum name written by setLanguage; systemLanguageFromString parses
        // it with Enum.Parse.
        string previousLanguage = PlayerPrefs.GetString("MIGHTY_PLAYER_LANGUAGE", string.Empty);

		MDebug.LogYellow("[LOCALIZATION] try load previousLanguage (" + previousLanguage + ")");
        if (previousLanguage.Length > 0)
        {
            if (languageIsSupported(systemLanguageFromString(previousLanguage)))
            {
                setLanguage(systemLanguageFromString(previousLanguage));
                StartCoroutine(precacheFontGlyphs());
                return;
            }
            else
            {
                MDebug.LogError("[LOCALIZATION] Previous language no longer supported");
            }
        }

        // Next, load from system language
        SystemLanguage systemLanguage = Application.systemLanguage;
        // A generic Chinese device setting is treated as ChineseSimplified so it can match that
        // entry in supportedLanguages.
        if (systemLanguage == SystemLanguage.Chinese)
        {
            systemLanguage = SystemLanguage.ChineseSimplified;
        }

		MDebug.LogYellow("[LOCALIZATION] try load language again " + systemLanguage);
        // If the device language isn't supported either, the fallback below uses
        // supportedLanguages[0]. That is English only when English is listed first, and an empty
        // list throws there.
        if (languageIsSupported(systemLanguage))
        {
            setLanguage(systemLanguage);
            StartCoroutine(precacheFontGlyphs());
            return;
        }

        // default to English
        setLanguage(supportedLanguages[0]);
        StartCoroutine(precacheFontGlyphs());
    }

    /// <summary>
    /// Reloads the JSON table and then overlays the patch on the current table. Unlike startup,
    /// this path does not restart glyph precaching.
    /// </summary>
    public void userRequestLanguageChange(SystemLanguage language)
    {
        setLanguage(language);
        checkForPatch();
    }

    /// <summary>
    /// Stops this component's coroutines, including any glyph precache in progress, then saves the
    /// choice and rebuilds the current table. An unsupported language is still saved to
    /// currentLanguage and PlayerPrefs, while loadLanguage only logs and leaves the table as it
    /// was.
    /// </summary>
    public void setLanguage(SystemLanguage language)
    {
        MDebug.LogPink("SET LANGUAGE: " + language);
        StopAllCoroutines();

        currentLanguage = language;
        string languageString = language.ToString();

        PlayerPrefs.SetString("MIGHTY_PLAYER_LANGUAGE", languageString);

        loadLanguage(language, currentLanguageDictionary);
        
        fontDirection = LocalizedLanguageDirection.LeftToRight;
        if (language == SystemLanguage.Arabic)
        {
            fontDirection = LocalizedLanguageDirection.RightToLeft;
        }
    }

	string rawJSONForLanguage(SystemLanguage language)
	{
		// English goes straight to englishJSON without searching jsonFiles.
		if (language == SystemLanguage.English)
		{
            return englishJSON.text;
		}

        for (int i = 0; i < jsonFiles.Length; ++i)
        {
            if (jsonFiles[i].language == language)
            {
                return jsonFiles[i].jsonFile.text;
            }
        }

		MDebug.LogYellow("CANNOT FIND A FILE FOR LANGUAGE: " + language);
		MDebug.LogYellow("FALLING BACK TO ENGLISH");
		return englishJSON.text;
	}

    /// <summary>
    /// Clears the target table and decodes the language's JSON as a top-level object. Each key is
    /// copied in lowercase, so keys differing only by case, such as "Title" and "TITLE", collapse
    /// into "title", and the one copied last wins. The notification is posted only when the target
    /// is the current table.
    /// </summary>
    private void loadLanguage(SystemLanguage language, Dictionary<string, object> dictionary)
    {
        if (!languageIsSupported(language))
        {
            MDebug.LogError("Language not supported!"); 
            return;
        }

        dictionary.Clear();
        // allKeys is shared, so only loading the current table empties the list
        // precacheFontGlyphs walks.
        bool isCurrentTable = dictionary == currentLanguageDictionary;
        if (isCurrentTable)
        {
            allKeys.Clear();
        }
        string rawJson = rawJSONForLanguage(language);

        Dictionary<string, object> deserializedJSON = GenericsJSONParser.JsonDecode(rawJson) as Dictionary<string, object>;
        
        List<string> allTheKeys = new List<string>(deserializedJSON.Keys);
        
        for (int i = 0; i < allTheKeys.Count; ++i)
        {
            dictionary[allTheKeys[i].ToLower()] = deserializedJSON[allTheKeys[i]];
        }

        if (isCurrentTable)
        {
            NotificationServer.instance.postNotification("LanguageDidChange");
        }
    }

    public void checkForPatchOnLanguage(SystemLanguage language, Dictionary<string, object> dictionary)
    {
        // Grab the language patch from the config
        List<string> lines = ConfigurationController.instance.scriptWithName("languagePatch");
        // The first line is the header, so at least one data row is needed beyond it.
        if(lines.Count > 1)
        {
            patchLanguage(lines, language, dictionary);
        }
    }

    public void checkForPatch()
    {
        // Grab the language patch from the config
        List<string> lines = ConfigurationController.instance.scriptWithName("languagePatch");
        if (lines.Count > 1)
        {
            patchLanguage(lines, currentLanguage, currentLanguageDictionary);
        }
    }

    /// <summary>
    /// The header row gives the column index for the language, matched case-insensitively against
    /// its enum name. If that column is missing, the "english" column is used instead. For example,
    /// with the header "key\tEnglish\tFrench" and French selected, the index is 2, and the row
    /// "Title\tHello\tBonjour" stores "title" = "Bonjour". The loop starts at 0, so the header row
    /// is stored as an entry too.
    /// </summary>
    public void patchLanguage(List<string> lines, SystemLanguage language, Dictionary<string, object> dictionary)
    {
        if(!languageIsSupported(language))
        {
            MDebug.LogError("Language not supported!"); 
            return;
        }

        // the first line will be a comment, but we may need to parse its language index for the language we're looking for
        string languageString = language.ToString();
        int langIndex = languageIndexInLine(languageString, lines[0]);

        if(langIndex < 0)
        {
			MDebug.LogGreen("CANNOT FIND LANGUAGE! " + languageString);
            langIndex = languageIndexInLine("english", lines[0]);
        }

        for (int i=0; i < lines.Count; i++)
        {
            loadLineIntoDictionary(lines[i], langIndex, dictionary);
        }
    }

    /// <summary>
    /// Asks the font to rasterize each key's current string, one key per frame, so glyphs are ready
    /// before display without stalling a single frame. It keeps the font that was current when the
    /// coroutine started.
    /// </summary>
    IEnumerator precacheFontGlyphs()
    {
        Font theFont = currentFont();

        for (int i = 0; i < allKeys.Count; ++i)
        {
            theFont.RequestCharactersInTexture(stringForLowercaseKey(allKeys[i]));
            yield return null;
        }
    }

    /// <summary>
    /// Column 0 becomes the lowercase key and column languageIndex the value, so a row needs at
    /// least languageIndex + 1 tab-separated cells. Null or empty lines are skipped. The key goes
    /// into allKeys whichever table is being filled.
    /// </summary>
    public void loadLineIntoDictionary(string line, int languageIndex, Dictionary<string, object> dictionary)
    {
        if (line == null || line.Length < 1)
        {
            return;
        }

        // "\t"[0] is the tab character, which the Split(char) overload needs.
        string[] subStr = line.Split("\t"[0]);
        string key = subStr[0].ToLower();
        string value = subStr[languageIndex];
        dictionary[key] = value;
        
        allKeys.Add(key);
    }

    /// <summary>
    /// parses the languge 'key' from the given line of text.
    /// Lines should be TAB deliniated
    /// </summary>
    public int languageIndexInLine(string key, string line)
    {
        // Both sides are lowercased, so "French" matches "FRENCH". The first matching column wins,
        // and -1 means no match.
        string options = key.ToLower();
        string[] subStr = line.Split("\t"[0]);
        
        for (int i=0; i < subStr.Length; i++)
        {
            if(subStr[i].ToLower() == options)
            {
                return i;
            }
        }
        return -1;
    }

    public static SystemLanguage systemLanguageFromString(string languageString)
    {
        // Enum.Parse is case-sensitive here and throws on a name that isn't a SystemLanguage
        // member, so stored values must be exact enum names.
        SystemLanguage language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), languageString);
        return language;
    }

    public static string languageCodeForSystemLanguage(SystemLanguage name)
    {
        // Mostly two-letter uppercase codes, with a region added for the Chinese variants and
        // Portuguese. Unknown and any language not listed give "N".
        if (name == SystemLanguage.Afrikaans) { return "AF"; }
        if (name == SystemLanguage.Arabic) { return "AR"; }
        if (name == SystemLanguage.Basque) { return "BA"; }
        if (name == SystemLanguage.Belarusian) { return "BE"; }
        if (name == SystemLanguage.Bulgarian) { return "BG"; }
        if (name == SystemLanguage.Catalan) { return "CA"; }
        if (name == SystemLanguage.Chinese) { return "ZH"; }
        if (name == SystemLanguage.ChineseSimplified) { return "ZH-CN"; }
        if (name == SystemLanguage.ChineseTraditional) { return "ZH-TW"; }
        if (name == SystemLanguage.Czech) { return "CS"; }
        if (name == SystemLanguage.Danish) { return "DA"; }
        if (name == SystemLanguage.Dutch) { return "NL"; }
        if (name == SystemLanguage.English) { return "EN"; }
        if (name == SystemLanguage.Estonian) { return "ET"; }
        if (name == SystemLanguage.Faroese) { return "FA"; }
        if (name == SystemLanguage.Finnish) { return "FI"; }
        if (name == SystemLanguage.French) { return "FR"; }
        if (name == SystemLanguage.German) { return "DE"; }
        if (name == SystemLanguage.Greek) { return "EL"; }
        if (name == SystemLanguage.Hebrew) { return "HE"; }
        if (name == SystemLanguage.Hungarian) { return "HU"; }
        if (name == SystemLanguage.Icelandic) { return "IS"; }
        if (name == SystemLanguage.Indonesian) { return "ID"; }
        if (name == SystemLanguage.Italian) { return "IT"; }
        if (name == SystemLanguage.Japanese) { return "JA"; }
        if (name == SystemLanguage.Korean) { return "KO"; }
        if (name == SystemLanguage.Latvian) { return "LA"; }
        if (name == SystemLanguage.Lithuanian) { return "LT"; }
        if (name == SystemLanguage.Norwegian) { return "NO"; }
        if (name == SystemLanguage.Polish) { return "PL"; }
        if (name == SystemLanguage.Portuguese) { return "PT-BR"; }
        if (name == SystemLanguage.Romanian) { return "RO"; }
        if (name == SystemLanguage.Russian) { return "RU"; }
        if (name == SystemLanguage.SerboCroatian) { return "SH"; }
        if (name == SystemLanguage.Slovak) { return "SK"; }
        if (name == SystemLanguage.Slovenian) { return "SL"; }
        if (name == SystemLanguage.Spanish) { return "ES"; }
        if (name == SystemLanguage.Swedish) { return "SW"; }
        if (name == SystemLanguage.Thai) { return "TH"; }
        if (name == SystemLanguage.Turkish) { return "TR"; }
        if (name == SystemLanguage.Ukrainian) { return "UK"; }
        if (name == SystemLanguage.Vietnamese) { return "VI"; }
        if (name == SystemLanguage.Unknown) { return "N"; }

        return "N";
    }

    /// The values to be passed as the hl parameter in Google request.
    public static string googleLangCode(SystemLanguage lang)
    {
        if (lang == SystemLanguage.ChineseSimplified) { return "zh-cn"; }
        if (lang == SystemLanguage.ChineseTraditional) { return "zh-tw"; }
        if (lang == SystemLanguage.Italian) { return "it-IT"; }
        if (lang == SystemLanguage.Russian) { return "ru-RU"; }
        if (lang == SystemLanguage.Korean) { return "ko-KR"; }
        if (lang == SystemLanguage.Norwegian) { return "no-NO"; }
        if (lang == SystemLanguage.Finnish) { return "fi-FI"; }
        if (lang == SystemLanguage.Greek) { return "el-GR"; }
        if (lang == SystemLanguage.Swedish) { return "sv-SE"; }
        if (lang == SystemLanguage.Danish) { return "da-DK"; }
        if (lang == SystemLanguage.Japanese) { return "ja-JP"; }
        if (lang == SystemLanguage.Turkish) { return "tr"; }
        if (lang == SystemLanguage.English) { return "en-US"; }
        if (lang == SystemLanguage.French) { return "fr-FR"; }
        if (lang == SystemLanguage.Spanish) { return "es-ES"; }
        if (lang == SystemLanguage.German) { return "de-DE"; }
        if (lang == SystemLanguage.Portuguese) { return "pt-BR"; }
        if (lang == SystemLanguage.Indonesian) { return "id"; }
        if (lang == SystemLanguage.Thai) { return "th"; }
        if (lang == SystemLanguage.Vietnamese) { return "vi"; }
        if (lang == SystemLanguage.Dutch) { return "nl-NL"; }

        // Languages not listed above, Arabic for example, are logged and get null.
        MDebug.Log("LOOKING FOR: " + lang);
        return null;
    }

    public static CultureInfo CultureForSystemLanguage(SystemLanguage language)
    {
        string cultureName = null;

        // Chinese shares zh-CN with ChineseSimplified, while SerboCroatian and Unknown use en-US.
        // Only the languages listed here get a culture name.
        switch (language)
        {
            case SystemLanguage.Afrikaans:          cultureName = "af-ZA"; break;
            case SystemLanguage.Arabic:             cultureName = "ar-EG"; break;
            case SystemLanguage.Basque:             cultureName = "eu-ES"; break;
            case SystemLanguage.Belarusian:         cultureName = "be-BY"; break;
            case SystemLanguage.Bulgarian:          cultureName = "bg-BG"; break;
            case SystemLanguage.Catalan:            cultureName = "ca-ES"; break;
            case SystemLanguage.Chinese:            cultureName = "zh-CN"; break;
            case SystemLanguage.ChineseSimplified : cultureName = "zh-CN"; break;
            case SystemLanguage.ChineseTraditional: cultureName = "zh-TW"; break;
            case SystemLanguage.Czech:              cultureName = "cs-CZ"; break;
            case SystemLanguage.Danish:             cultureName = "da-DK"; break;
            case SystemLanguage.Dutch:              cultureName = "nl-NL"; break;
            case SystemLanguage.English:            cultureName = "en-US"; break;
            case SystemLanguage.Estonian:           cultureName = "et-EE"; break;
            case SystemLanguage.Faroese:            cultureName = "fo-FO"; break;
            case SystemLanguage.Finnish:            cultureName = "fi-FI"; break;
            case SystemLanguage.French:             cultureName = "fr-FR"; break;
            case SystemLanguage.German:             cultureName = "de-DE"; break;
            case SystemLanguage.Greek:              cultureName = "el-GR"; break;
            case SystemLanguage.Hebrew:             cultureName = "he-IL"; break;
            case SystemLanguage.Hungarian:          cultureName = "hu-HU"; break;
            case SystemLanguage.Icelandic:          cultureName = "is-IS"; break;
            case SystemLanguage.Indonesian:         cultureName = "id-ID"; break;
            case SystemLanguage.Italian:            cultureName = "it-IT"; break;
            case SystemLanguage.Japanese:           cultureName = "ja-JP"; break;
            case SystemLanguage.Korean:             cultureName = "ko-KR"; break;
            case SystemLanguage.Latvian:            cultureName = "lv-LV"; break;
            case SystemLanguage.Lithuanian:         cultureName = "lt-LT"; break;
            case SystemLanguage.Norwegian:          cultureName = "nb-NO"; break;
            case SystemLanguage.Polish:             cultureName = "pl-PL"; break;
            case SystemLanguage.Portuguese:         cultureName = "pt-BR"; break;
            case SystemLanguage.Romanian:           cultureName = "ro-RO"; break;
            case SystemLanguage.Russian:            cultureName = "ru-RU"; break;
            case SystemLanguage.SerboCroatian:      cultureName = "en-US"; break;
            case SystemLanguage.Slovak:             cultureName = "sk-SK"; break;
            case SystemLanguage.Slovenian:          cultureName = "sl-SI"; break;
            case SystemLanguage.Spanish:            cultureName = "es-MX"; break;
            case SystemLanguage.Swedish:            cultureName = "sv-SE"; break;
            case SystemLanguage.Thai:               cultureName = "th-TH"; break;
            case SystemLanguage.Turkish:            cultureName = "tr-TR"; break;
            case SystemLanguage.Ukrainian:          cultureName = "uk-UA"; break;
            case SystemLanguage.Vietnamese:         cultureName = "vi-VN"; break;
            case SystemLanguage.Unknown:            cultureName = "en-US"; break;
        }

        return new CultureInfo(cultureName);
    }

    public static CultureInfo CultureForCurrentLanguage()
    {
        return CultureForSystemLanguage(instance.currentLanguage);
    }

    public static string LocalizedShortDateString(DateTime date)
    {
        // "d" is the culture's short date pattern.
        return date.ToString("d", CultureForCurrentLanguage());
    }

    public static string LocalizedLongDateString(DateTime date, bool attemptNewlineAfterFirstComma = false, SystemLanguage? language = null)
    {
        // A null language means the current language, which lets ListAllCultures format any
        // language without switching.
        language = language.HasValue ? language : instance.currentLanguage;
        string longDate = date.ToString("D", CultureForSystemLanguage(language.Value));

        // Attempt a newline after (first) comma
        if (attemptNewlineAfterFirstComma)
        {
            // Only the first ", " is used, and only when it is not at index 0. The + 2 drops the
            // comma and space, which are then written back as ",\n". For example, "Weekday, Month
            // Day, Year" becomes "Weekday,\nMonth Day, Year".
            int commaAndSpaceIndex = longDate.IndexOf(", ");
            if (commaAndSpaceIndex > 0)
            {
                longDate = longDate.Substring(0, commaAndSpaceIndex) + ",\n" + longDate.Substring(commaAndSpaceIndex + 2);
            }
        }

        return longDate;
    }

    public static void ListAllCultures()
    {
        SystemLanguage[] languages = (SystemLanguage[])Enum.GetValues(typeof(SystemLanguage));
        foreach (SystemLanguage language in languages)
        {
            // Logs today's long date for each enum value, using the language override so
            // currentLanguage stays unchanged.
            MDebug.Log(language + ": " + LocalizedLongDateString(DateTime.Now, false, language));
        }
    }
}
