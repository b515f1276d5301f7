/*
 * Maps Unity's SystemLanguage to the game's Language enum using a flat switch. Some languages map
 * to a regional variant and others to a plain language code.
 */
using UnityEngine;

namespace Z
{
    /// <summary>
    /// Has no instance state; it is only a holder for the static mapping method.
    /// </summary>
    public struct LanguageUtility
    {
        public static Language SystemLanguageToLanguage(SystemLanguage sl)
        {
            switch (sl)
            {
                case SystemLanguage.Afrikaans:
                    return Language.AF;

                // Arabic maps to the AR_EG regional variant, not a neutral Arabic code.
                case SystemLanguage.Arabic:
                    return Language.AR_EG;

                case SystemLanguage.Basque:
                    return Language.EU;

                case SystemLanguage.Belarusian:
                    return Language.BE;

                case SystemLanguage.Bulgarian:
                    return Language.BG;

                case SystemLanguage.Catalan:
                    return Language.CA;

                // Generic Chinese is treated the same as Simplified Chinese; only Traditional
                // Chinese maps to ZH_TW.
                case SystemLanguage.Chinese:
                    return Language.ZH_CN;

                case SystemLanguage.ChineseSimplified:
                    return Language.ZH_CN;

                case SystemLanguage.ChineseTraditional:
                    return Language.ZH_TW;

                case SystemLanguage.Czech:
                    return Language.CS;

                case SystemLanguage.Danish:
                    return Language.DA;

                case SystemLanguage.Dutch:
                    // Dutch, English, French, German, Italian, Portuguese, Spanish and Swedish map
                    // to regional variants (NL_NL, EN_US, FR_FR, DE_DE, IT_IT, PT_PT, ES_ES,
                    // SV_SE); most of the other languages map to a plain language code.
                    return Language.NL_NL;

                // All English system settings map to the single EN_US variant.
                case SystemLanguage.English:
                    return Language.EN_US;

                case SystemLanguage.Estonian:
                    return Language.ET;

                case SystemLanguage.Faroese:
                    return Language.FO;

                case SystemLanguage.Finnish:
                    return Language.FI;

                case SystemLanguage.French:
                    return Language.FR_FR;

                case SystemLanguage.German:
                    return Language.DE_DE;

                case SystemLanguage.Greek:
                    return Language.EL;

                case SystemLanguage.Hebrew:
                    return Language.HE;

                case SystemLanguage.Hungarian:
                    return Language.HU;

                case SystemLanguage.Icelandic:
                    return Language.IS;

                case SystemLanguage.Indonesian:
                    return Language.ID;

                case SystemLanguage.Italian:
                    return Language.IT_IT;

                case SystemLanguage.Japanese:
                    return Language.JA;

                case SystemLanguage.Korean:
                    return Language.KO;

                case SystemLanguage.Latvian:
                    return Language.LV;

                case SystemLanguage.Lithuanian:
                    return Language.LT;

                // Norwegian maps to NB_NO.
                case SystemLanguage.Norwegian:
                    return Language.NB_NO;

                case SystemLanguage.Polish:
                    return Language.PL;

                // Portuguese maps to PT_PT, not to a Brazilian variant.
                case SystemLanguage.Portuguese:
                    return Language.PT_PT;

                case SystemLanguage.Romanian:
                    return Language.RO;

                case SystemLanguage.Russian:
                    return Language.RU;

                // SerboCroatian maps to HR.
                case SystemLanguage.SerboCroatian:
                    return Language.HR;

                case SystemLanguage.Slovak:
                    return Language.SK;

                case SystemLanguage.Slovenian:
                    return Language.SL;

                case SystemLanguage.Spanish:
                    return Language.ES_ES;

                case SystemLanguage.Swedish:
                    return Language.SV_SE;

                case SystemLanguage.Thai:
                    return Language.TH;

                case SystemLanguage.Turkish:
                    return Language.TR;

                case SystemLanguage.Ukrainian:
                    return Language.UK;

                case SystemLanguage.Vietnamese:
                    return Language.VI;

                // Any value not listed above, including SystemLanguage.Unknown, returns
                // Language.Unknown, so the caller gets a value rather than an exception.
                default:
                    return Language.Unknown;
            }

        }

    }
}
