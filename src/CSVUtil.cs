using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Small helpers for reading the text tables: split into lines, split a line into tokens, skip
/// blank or commented lines, and read a token as a number or a string with a fallback.
/// </summary>
public static class CSVUtil
{
    /// <summary>
    /// Splits on '\n' and drops a trailing '\r', so files saved with either line ending read alike.
    /// </summary>
    public static string[] Lines(string text)
    {
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            lines[i] = lines[i].TrimEnd('\r');
        }
        return lines;
    }

    /// <summary>
    /// A token wrapped in double quotes may hold the separator, and "" inside it stands for one
    /// quote. Unquoted tokens are trimmed.
    /// </summary>
    public static string[] Tokenise(string line, char separator)
    {
        List<string> tokens = new List<string>();
        StringBuilder token = new StringBuilder();
        int i = 0;
        while (true)
        {
            token.Length = 0;
            while (i < line.Length && line[i] == ' ')
            {
                ++i;
            }
            if (i < line.Length && line[i] == '"')
            {
                // Quoted token: read up to the closing quote.
                ++i;
                while (i < line.Length)
                {
                    if (line[i] == '"')
                    {
                        if (i + 1 < line.Length && line[i + 1] == '"')
                        {
                            token.Append('"');
                            i += 2;
                            continue;
                        }
                        ++i;
                        break;
                    }
                    token.Append(line[i]);
                    ++i;
                }
                while (i < line.Length && line[i] != separator)
                {
                    ++i;
                }
                tokens.Add(token.ToString());
            }
            else
            {
                while (i < line.Length && line[i] != separator)
                {
                    token.Append(line[i]);
                    ++i;
                }
                tokens.Add(token.ToString().Trim());
            }

            if (i >= line.Length)
            {
                break;
            }
            // Step over the separator.
            ++i;
        }
        return tokens.ToArray();
    }

    /// <summary>
    /// True for a blank line and for a comment, whose first token starts with '#'.
    /// </summary>
    public static bool SkipLine(string[] tokens)
    {
        return tokens.Length == 0 || string.IsNullOrEmpty(tokens[0]) || tokens[0][0] == '#';
    }

    public static int ParseInt(string[] tokens, int index, int defaultValue)
    {
        int value;
        if (index < tokens.Length && int.TryParse(tokens[index].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static string ParseString(string[] tokens, int index, string defaultValue)
    {
        if (index < tokens.Length && !string.IsNullOrEmpty(tokens[index]))
        {
            return tokens[index];
        }
        return defaultValue;
    }
}
