using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Translates the game's English source text into the current language. Each category has its
/// table in Resources ("Translations" for Game, "Translations_Videos" for Videos): the first column
/// is the English source text as the code passes it, then one column per language, headed by the
/// language's name. The chosen language is kept in PlayerPrefs, outside the player save.
/// </summary>
public class LocManager
{
    /// <summary>
    /// English first: Subtitles reads one column per language in this order.
    /// </summary>
    public enum Languages
    {
        English,
        Dutch,
        French,
        German,
        Spanish,
        Unknown
    }

    public enum Category
    {
        Game,
        Videos
    }

    private const string languageKey = "loc_language";

    private static LocManager instance;

    // Per category: source text to its translations, indexed by Languages
    private static Dictionary<Category, Dictionary<string, string[]>> tables = new Dictionary<Category, Dictionary<string, string[]>>();

    // The languages with a column in the Game table, in column order
    private static List<Languages> tableLanguages;

    //-----------------------------------------------------------------------------------

    public static LocManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// English until another language is chosen.
    /// </summary>
    public Languages CurrentLanguage
    {
        get
        {
            Languages language;
            if (Enum.TryParse(PlayerPrefs.GetString(languageKey, "English"), out language))
            {
                return language;
            }
            return Languages.English;
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Switches to the next language that the Game table has a column for, after the last one
    /// back to the first.
    /// </summary>
    public void NextLanguage()
    {
        Table(Category.Game);
        int index = tableLanguages.IndexOf(CurrentLanguage);
        Languages next = tableLanguages[(index + 1) % tableLanguages.Count];
        PlayerPrefs.SetString(languageKey, next.ToString());
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The text in the current language; the text itself when the table has no translation.
    /// </summary>
    public static string Translate(string text, Category category)
    {
        string[] translations;
        if (text != null && Table(category).TryGetValue(text, out translations))
        {
            string translated = translations[(int)Instance.CurrentLanguage];
            if (!string.IsNullOrEmpty(translated))
            {
                return translated;
            }
        }
        return text;
    }

    //-----------------------------------------------------------------------------------

    // The template is translated first, then "{number}" and "{name}" are filled in; a name is
    // translated too.

    public static string BuildString(string template, int number)
    {
        return Translate(template, Category.Game).Replace("{number}", number.ToString(CultureInfo.InvariantCulture));
    }

    public static string BuildString(string template, float number)
    {
        return Translate(template, Category.Game).Replace("{number}", number.ToString(CultureInfo.InvariantCulture));
    }

    public static string BuildString(string template, string name)
    {
        return Translate(template, Category.Game).Replace("{name}", Translate(name, Category.Game));
    }

    public static string BuildString(string template, string name, int number)
    {
        return BuildString(template, name).Replace("{number}", number.ToString(CultureInfo.InvariantCulture));
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The current language's name in that language, for the settings button.
    /// </summary>
    public static string CurrentLanguageName()
    {
        switch (Instance.CurrentLanguage)
        {
            case Languages.Dutch:
                return "Nederlands";
            case Languages.French:
                return "Français";
            case Languages.German:
                return "Deutsch";
            case Languages.Spanish:
                return "Español";
            default:
                return "English";
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The lower-case region of the current language, e.g. "us" for English, "nl" for Dutch.
    /// </summary>
    public static string RegionCode()
    {
        switch (Instance.CurrentLanguage)
        {
            case Languages.Dutch:
                return "nl";
            case Languages.French:
                return "fr";
            case Languages.German:
                return "de";
            case Languages.Spanish:
                return "es";
            default:
                return "us";
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The language of a code such as "en", "nl" or "nl-NL"; Unknown for any other code.
    /// </summary>
    public static Languages ParseRegionCode(string code)
    {
        string language = code.Trim().ToLowerInvariant();
        int separator = language.IndexOfAny(new char[] { '-', '_' });
        if (separator >= 0)
        {
            language = language.Substring(0, separator);
        }

        switch (language)
        {
            case "en":
                return Languages.English;
            case "nl":
                return Languages.Dutch;
            case "fr":
                return Languages.French;
            case "de":
                return Languages.German;
            case "es":
                return Languages.Spanish;
            default:
                return Languages.Unknown;
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// The category's table, read on first use; a category without a file has no translations.
    /// </summary>
    private static Dictionary<string, string[]> Table(Category category)
    {
        Dictionary<string, string[]> table;
        if (tables.TryGetValue(category, out table))
        {
            return table;
        }

        table = new Dictionary<string, string[]>();
        List<Languages> columns = new List<Languages>();
        int languageCount = Enum.GetNames(typeof(Languages)).Length;

        TextAsset file = Resources.Load<TextAsset>(category == Category.Game ? "Translations" : "Translations_" + category);
        if (file != null)
        {
            string[] lines = CSVUtil.Lines(file.text);
            // Header: the key column, then a language name per column.
            string[] header = CSVUtil.Tokenise(lines[0], ',');
            for (int i = 1; i < header.Length; ++i)
            {
                Languages language;
                columns.Add(Enum.TryParse(header[i], out language) ? language : Languages.Unknown);
            }

            for (int i = 1; i < lines.Length; ++i)
            {
                string[] tokens = CSVUtil.Tokenise(lines[i], ',');
                if (CSVUtil.SkipLine(tokens))
                {
                    continue;
                }

                string[] translations = new string[languageCount];
                for (int column = 0; column < columns.Count; ++column)
                {
                    translations[(int)columns[column]] = CSVUtil.ParseString(tokens, column + 1, null);
                }
                table[tokens[0]] = translations;
            }
        }

        if (category == Category.Game)
        {
            columns.RemoveAll(language => language == Languages.Unknown);
            if (!columns.Contains(Languages.English))
            {
                columns.Insert(0, Languages.English);
            }
            tableLanguages = columns;
        }

        tables[category] = table;
        return table;
    }
}
