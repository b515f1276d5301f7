/*
 * Loads per-language text tables and font styles from folders under the streaming assets path and
 * applies them to UI Text components. Awake scans each subfolder of the Localization folder and
 * reads its description.txt into a LanguageInfo, which holds a display name, the language type
 * taken from the folder name, a default TextStyle and named custom styles. The folder's other
 * files are recorded as text tables. Setting language or languageIndex reads those tables into one
 * shared static dictionary of TextItem entries, stores the choice in OptionsData and raises
 * onLanguageChanged. All state is static, so Awake must run before any language is set or any text
 * is looked up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using CydaLin;

namespace Z
{
    public class TextStyle
    {
        public Font font;
        public FontStyle fontStyle;
        public int fontSize;
        public float lineSpacing;

        public TextStyle()
        {
        }

        /// <summary>
        /// Copies every field, so a custom style starts from the default style's values and only
        /// overrides what its own description lines set.
        /// </summary>
        public TextStyle(TextStyle source)
        {
            font = source.font;
            fontStyle = source.fontStyle;
            fontSize = source.fontSize;
            lineSpacing = source.lineSpacing;
        }

        public void Apply(Text text)
        {
            text.font = font;
            text.fontSize = fontSize;
            text.fontStyle = fontStyle;
            text.lineSpacing = lineSpacing;
        }
    }

    public class LanguageInfo
    {
        public string name;
        public Language type;
        public TextStyle defaultStyle;
        public Dictionary<string, TextStyle> customStyles;
        public string[] files;

        public LanguageInfo()
        {
            // Stays Unknown until Awake parses the folder name; customStyles is filled from
            // description.txt.
            type = Language.Unknown;
            customStyles = new Dictionary<string, TextStyle>(4);
        }
    }

    /// <summary>
    /// One localized entry: the text, which is null when the table line had none, and the style to
    /// render it with.
    /// </summary>
    public struct TextItem
    {
        public string text;
        public TextStyle style;
        public TextItem(string text, TextStyle style)
        {
            this.text = text;
            this.style = style;
        }

        public void Apply(Text text)
        {
            // A null text leaves the component's current text alone, so a style-only entry just
            // restyles text set elsewhere.
            if (this.text != null)
                text.text = this.text;
            style.Apply(text);
        }
    }

    public class Localization : MonoBehaviour
    {
        /// <summary>
        /// Font pool addressed by the FontIndex values in description.txt.
        /// </summary>
        [SerializeField]
        private Font[] _fonts;
        /// <summary>
        /// One slot per language folder; after sorting, the first _count slots are filled and any
        /// null slots sit at the end.
        /// </summary>
        private static LanguageInfo[] _infos;
        private static int _count;
        private static Dictionary<string, TextItem> _texts;
        /// <summary>
        /// -1 means no language has been loaded yet.
        /// </summary>
        private static int _current = -1;

        private const string _localizationFolderName = "Localization";
        private const string _descriptionFileName = "description.txt";
        private const string _fontIndexName = "FontIndex";
        private const string _fontStyleName = "FontStyle";
        private const string _fontSizeName = "FontSize";
        private const string _lineSpacingName = "LineSpacing";

        private static char[] _spaces = new char[] { ' ', '\t' };

        public static event Action<Language> onLanguageChanged;

        public static Language language
        {
            get
            {
                // Gives Unknown until a language is loaded, otherwise the type of the current
                // entry.
                return _current < 0 ? Language.Unknown : _infos[_current].type;
            }
            set
            {
                // Unknown means follow the platform language through LanguageUtility, falling back
                // to EN_US when it has no mapping.
                if (value == Language.Unknown)
                {
                    value = LanguageUtility.SystemLanguageToLanguage(Application.systemLanguage);
                    if (value == Language.Unknown)
                        value = Language.EN_US;
                }

                // Null slots are skipped; if no loaded language has the requested type, index 0
                // (first by name) is used.
                int index = Array.FindIndex(_infos, info => info != null && info.type == value);
                languageIndex = index < 0 ? 0 : index;
            }
        }

        public static int languageIndex
        {
            get
            {
                return _current;
            }
            set
            {
                // Re-selecting the current index does nothing: no tables are read and no event
                // fires.
                if (_current == value)
                    return;

                _current = value;

                LanguageInfo info = _infos[value];

                // Each table line has the form key[@styleName] text; later lines and later files
                // overwrite earlier entries with the same key. The previous language's entries
                // are dropped first.
                _texts.Clear();
                foreach (string file in info.files)
                {
                    string[] lines = File.ReadAllLines(file, Encoding.UTF8);
                    foreach (string line in lines)
                    {
                        int nameS = Kit.IndexOfNonWhiteSpace(line, 0);

                        if (nameS < 0)
                            continue;

                        // Ends the first token (key plus optional style); the search starts at
                        // nameS + 1 because nameS itself is not whitespace.
                        int textS = Kit.IndexOfWhiteSpace(line, nameS + 1);

                        bool hasText = true;
                        // A single-token line has no text, so textS moves to just past its last
                        // non-whitespace character to still mark the token's end.
                        if (textS < 0)
                        {
                            hasText = false;
                            textS = Kit.LastIndexOfNonWhiteSpace(line, line.Length - 1) + 1;
                        }


                        // Looks for '@' only inside the first token. Example: 'Title@MenuStyle
                        // Hello World' gives key 'Title', customStyles['MenuStyle'] and text
                        // 'Hello World'.
                        int styleS = line.IndexOf('@', nameS, textS - nameS);
                        TextItem item;
                        if (styleS < 0)
                        {
                            // Without '@', styleS becomes the token end so the key below spans the
                            // whole token.
                            styleS = textS;
                            item.style = info.defaultStyle;
                        }
                        else
                        {
                            item.style = info.customStyles[line.Substring(styleS + 1, textS - styleS - 1)];
                        }
                        item.text = null;

                        if (hasText)
                        {
                            // Text runs from the first non-whitespace after the separator to the
                            // last non-whitespace of the line, trimming outer spaces but keeping
                            // inner ones.
                            int textE = Kit.IndexOfNonWhiteSpace(line, textS + 1);
                            if (textE >= 0)
                            {
                                textS = Kit.LastIndexOfNonWhiteSpace(line, line.Length - 1);
                                item.text = line.Substring(textE, textS - textE + 1);
                            }
                        }

                        _texts[line.Substring(nameS, styleS - nameS)] = item;
                    }
                }

                // The choice is stored in OptionsData before listeners are told, so handlers
                // already see the new setting.
                OptionsData.instance.language = info.type;
                if (onLanguageChanged != null)
                    onLanguageChanged(info.type);
            }
        }

        /// <summary>
        /// Counts folders with a readable description.txt, which equals the number of non-null
        /// entries in _infos.
        /// </summary>
        public static int languageCount
        {
            get
            {
                return _count;
            }
        }

        public static LanguageInfo GetLanguageInfo(int index)
        {
            return _infos[index];
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the loaded tables lack the key.
        /// </summary>
        public static TextItem GetTextItem(string name)
        {
            return _texts[name];
        }

        private void Awake()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Application.streamingAssetsPath + '/' + _localizationFolderName);
            DirectoryInfo[] dirInfos = directoryInfo.GetDirectories();
            // Sized for every folder; skipped folders leave null slots that the sort below moves
            // to the end.
            _infos = new LanguageInfo[dirInfos.Length];
            foreach (DirectoryInfo dirInfo in dirInfos)
            {
                string[] description;
                try
                {
                    description = File.ReadAllLines(dirInfo.FullName + '/' + _descriptionFileName, Encoding.UTF8);
                }
                catch
                {
                    // A folder without a readable description.txt is skipped and does not advance
                    // _count.
                    continue;
                }

                LanguageInfo info = new LanguageInfo();
                _infos[_count] = info;

                string styleName = null;
                TextStyle style = null;
                foreach (string line in description)
                {
                    string[] parts = line.Split(_spaces, StringSplitOptions.RemoveEmptyEntries);

                    switch (parts.Length)
                    {
                        case 1:
                            if (info.name == null)
                            {
                                info.name = parts[0];
                            }
                            else if (style == null)
                            {
                                style = new TextStyle();
                            }
                            else
                            {
                                // Each later single token closes the style in progress and opens a
                                // new one named by it. Example: 'English', 'Default', 'FontSize
                                // 20', 'MenuStyle', 'FontSize 30' give default size 20 and a
                                // MenuStyle of size 30 with the default's other fields.
                                if (info.defaultStyle == null)
                                {
                                    info.defaultStyle = style;
                                }
                                else
                                {
                                    info.customStyles[styleName] = style;
                                }
                                styleName = parts[0];
                                style = new TextStyle(info.defaultStyle);
                            }
                            continue;

                        // Two-token lines set a property on the style in progress; lines with any
                        // other token count are ignored.
                        case 2:
                            break;

                        default:
                            continue;
                    }

                    switch (parts[0])
                    {
                        case _fontIndexName:
                            style.font = _fonts[int.Parse(parts[1])];
                            break;

                        case _fontStyleName:
                            // Numeric value of Unity's FontStyle enum.
                            style.fontStyle = (FontStyle)int.Parse(parts[1]);
                            break;

                        case _fontSizeName:
                            style.fontSize = int.Parse(parts[1]);
                            break;

                        case _lineSpacingName:
                            style.lineSpacing = float.Parse(parts[1], CultureInfo.InvariantCulture);
                            break;

                        default:
                            break;
                    }
                }

                // The style still in progress at the end of the file is committed the same way as
                // inside the loop.
                if (info.defaultStyle == null)
                {
                    info.defaultStyle = style;
                }
                else
                {
                    info.customStyles[styleName] = style;
                }

                // The folder name must match a Language member name, ignoring case, or Enum.Parse
                // throws.
                info.type = (Language)Enum.Parse(typeof(Language), dirInfo.Name, true);

                FileInfo[] files = dirInfo.GetFiles();
                // One slot fewer than the folder's files, because description.txt is known to
                // exist here and is excluded; every other file is treated as a text table.
                info.files = new string[files.Length - 1];
                for (int i = 0, j = 0; i < files.Length; i++)
                    if (!string.Equals(files[i].Name, _descriptionFileName, StringComparison.OrdinalIgnoreCase))
                        info.files[j++] = files[i].FullName;

                _count++;
            }

            // Nulls go last and languages are ordered by ordinal comparison of display names, so
            // indices follow that order.
            Array.Sort(_infos, (a, b) =>
            {
                if (a == null)
                    return 1;

                if (b == null)
                    return -1;

                return string.CompareOrdinal(a.name, b.name);
            });

            _texts = new Dictionary<string, TextItem>(256);
        }
    }
}
