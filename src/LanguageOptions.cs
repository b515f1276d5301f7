/*
 * Row that steps through the loaded languages in Localization's sorted order; each language name
 * is drawn in that language's own MenuStyle, and submitting loads the chosen language's texts.
 */
namespace Z
{
    public class LanguageOptions : OptionsLineBase
    {
        protected override int GetCurIndex()
        {
            return Localization.languageIndex;
        }

        protected override int GetCount()
        {
            return Localization.languageCount;
        }

        protected override void Submit(int index)
        {
            Localization.languageIndex = index;
            OptionsData.instance.language = Localization.GetLanguageInfo(index).type;
        }

        protected override void GetTextInfo(int index, ref string name, ref string txt, ref TextStyle style)
        {
            LanguageInfo info = Localization.GetLanguageInfo(index);
            // Every language's description.txt must define MenuStyle, or this lookup throws.
            style = info.customStyles["MenuStyle"];
            txt = info.name;
        }
    }
}
