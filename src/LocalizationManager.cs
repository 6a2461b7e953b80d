/// <summary>
/// Holds the translation table for the player's chosen language and answers text lookups for the
/// rest of the game. Locale_Base carries a translator name, a language tag and a key-to-text
/// dictionary, and LocalizationManager keeps one such object in the static activeLocale.
/// RefreshActiveLocale builds that object from the language in PlayerSettings. It must run before
/// Translate or GetActiveLocaleTranslator, because both read activeLocale directly. Translate falls
/// back to the English table and then to a fixed string. GetSupportedLanguageCode turns the
/// operating system's language into a GameLanguages value, defaulting to EN.
/// </summary>
public class Locale_Base
{
    /// <summary>
    /// Shown by GetActiveLocaleTranslator; when it is null, the translated "txt-unknown translator"
    /// text is shown instead.
    /// </summary>
    public string translator;
    public GameLanguages language;
    /// <summary>
    /// Maps lookup keys such as "txt-translator" to display text. Translate reads it with
    /// TryGetValue, so a key missing here falls back rather than throwing.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> keyValuePairs;

    public Locale_Base() { }
}

public class LocalizationManager
{
    /// <summary>
    /// Shared by every caller through the static field and replaced as a whole by
    /// RefreshActiveLocale; it stays null until that method first runs.
    /// </summary>
    public static Locale_Base activeLocale;

    /// <summary>
    /// Joins the translated label with the translator name. If translator is null, the second part
    /// is itself looked up under "txt-unknown translator", so both parts go through Translate's
    /// fallbacks.
    /// </summary>
    public static string GetActiveLocaleTranslator()
    {
        return Translate("txt-translator") + (activeLocale.translator == null ? Translate("txt-unknown translator") : activeLocale.translator);
    }

    public static string Translate(string p_key)
    {
        // First choice is the active locale's own table.
        if (activeLocale.keyValuePairs.TryGetValue(p_key, out string translatedText)) return translatedText;
        // A fresh Locale_EN is built on every miss just to read its table, so a key absent from
        // the active language shows the English text.
        if (new Locale_EN().keyValuePairs.TryGetValue(p_key, out string englishText)) return englishText;
        // Reached only when the key is in neither table.
        return "No translation";
    }

    /// <summary>
    /// Picks a starting language from UnityEngine.Application.systemLanguage. Most system languages
    /// map to EN. For example, Japanese and Portuguese return EN, while Chinese and
    /// ChineseSimplified both return CNS. Any value without a case falls to the default, EN.
    /// </summary>
    public static GameLanguages GetSupportedLanguageCode()
    {
        switch (UnityEngine.Application.systemLanguage)
        {
            case UnityEngine.SystemLanguage.Afrikaans: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Arabic: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Belarusian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Bulgarian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Catalan: return GameLanguages.CA;
            case UnityEngine.SystemLanguage.Chinese: return GameLanguages.CNS;
            case UnityEngine.SystemLanguage.ChineseSimplified: return GameLanguages.CNS;
            case UnityEngine.SystemLanguage.ChineseTraditional: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Czech: return GameLanguages.CZ;
            case UnityEngine.SystemLanguage.Danish: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Dutch: return GameLanguages.NL;
            case UnityEngine.SystemLanguage.English: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Estonian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Finnish: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.French: return GameLanguages.FR;
            case UnityEngine.SystemLanguage.German: return GameLanguages.DE;
            case UnityEngine.SystemLanguage.Greek: return GameLanguages.GR;
            case UnityEngine.SystemLanguage.Hebrew: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Hungarian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Icelandic: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Indonesian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Italian: return GameLanguages.IT;
            case UnityEngine.SystemLanguage.Japanese: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Korean: return GameLanguages.KR;
            case UnityEngine.SystemLanguage.Latvian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Lithuanian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Norwegian: return GameLanguages.NO;
            case UnityEngine.SystemLanguage.Polish: return GameLanguages.PL;
            case UnityEngine.SystemLanguage.Portuguese: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Romanian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Russian: return GameLanguages.RU;
            case UnityEngine.SystemLanguage.SerboCroatian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Slovak: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Spanish: return GameLanguages.ES;
            case UnityEngine.SystemLanguage.Swedish: return GameLanguages.SE;
            case UnityEngine.SystemLanguage.Thai: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Turkish: return GameLanguages.TR;
            case UnityEngine.SystemLanguage.Ukrainian: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Unknown: return GameLanguages.EN;
            case UnityEngine.SystemLanguage.Vietnamese: return GameLanguages.EN;
            default: return GameLanguages.EN;
        }
    }

    /// <summary>
    /// Call this after changing the Language in PlayerSettings, so that later Translate calls use
    /// the new table; each call builds a new locale object.
    /// </summary>
    public static void RefreshActiveLocale()
    {
        GameLanguages activeLanguage = PlayerSettings.GetInstance().Language;
        // Each branch builds the matching Locale_ type, except that CNT and any unmatched value
        // end up with Locale_EN.
        if (activeLanguage == GameLanguages.EN) activeLocale = new Locale_EN();
        else if (activeLanguage == GameLanguages.FR) activeLocale = new Locale_FR();
        else if (activeLanguage == GameLanguages.IT) activeLocale = new Locale_IT();
        else if (activeLanguage == GameLanguages.RU) activeLocale = new Locale_RU();
        else if (activeLanguage == GameLanguages.DE) activeLocale = new Locale_DE();
        else if (activeLanguage == GameLanguages.CNS) activeLocale = new Locale_CNS();
        else if (activeLanguage == GameLanguages.ES) activeLocale = new Locale_ES();
        else if (activeLanguage == GameLanguages.GR) activeLocale = new Locale_GR();
        else if (activeLanguage == GameLanguages.NL) activeLocale = new Locale_NL();
        else if (activeLanguage == GameLanguages.PL) activeLocale = new Locale_PL();
        else if (activeLanguage == GameLanguages.PT) activeLocale = new Locale_PT();
        else if (activeLanguage == GameLanguages.FI) activeLocale = new Locale_FI();
        else if (activeLanguage == GameLanguages.SE) activeLocale = new Locale_SE();
        else if (activeLanguage == GameLanguages.CZ) activeLocale = new Locale_CZ();
        else if (activeLanguage == GameLanguages.TR) activeLocale = new Locale_TR();
        else if (activeLanguage == GameLanguages.CNT) activeLocale = new Locale_EN();
        else if (activeLanguage == GameLanguages.JP) activeLocale = new Locale_JP();
        else if (activeLanguage == GameLanguages.KR) activeLocale = new Locale_KR();
        else if (activeLanguage == GameLanguages.NO) activeLocale = new Locale_NO();
        else if (activeLanguage == GameLanguages.CA) activeLocale = new Locale_CA();
        else activeLocale = new Locale_EN();
    }
}
