using UnityEngine;

/// <summary>
/// Picks the term text for the device language: Traditional Chinese reads Taiwan, other Chinese
/// reads CN, everything else English.
/// </summary>
public class LanguageIniter
{
    public static string getI18nText(string key)
    {
        return LanguageSource.get(key, getLanguage());
    }

    static LanguageSource.Language getLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseTraditional:
                return LanguageSource.Language.Taiwan;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return LanguageSource.Language.CN;
            default:
                return LanguageSource.Language.English;
        }
    }
}
