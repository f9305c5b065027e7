using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The characters and their biographies, read from Resources/Characters. Columns: identifier,
/// display name, unlock cost, star rating, rarity, biography, rating description, rating value,
/// fact. The first row is the character a new player starts with.
/// </summary>
public static class CharacterDatabase
{
    private static List<CharacterData> characters;
    private static Dictionary<string, CharacterBiographyData> biographies;

    //-----------------------------------------------------------------------------------

    public static List<CharacterData> GetCharacterData()
    {
        ParseURLDatabaseContents();
        return characters;
    }

    /// <summary>
    /// Null when no character has that identifier.
    /// </summary>
    public static CharacterData GetCharacterData(string identifier)
    {
        ParseURLDatabaseContents();
        return characters.Find(character => character.identifier == identifier);
    }

    /// <summary>
    /// Null when no character has that identifier.
    /// </summary>
    public static CharacterBiographyData GetBiographyData(string identifier)
    {
        ParseURLDatabaseContents();
        CharacterBiographyData data;
        biographies.TryGetValue(identifier, out data);
        return data;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Parses the table if it has not been parsed yet; called every frame by the title screen, so
    /// it costs nothing once done.
    /// </summary>
    public static void ParseURLDatabaseContents()
    {
        if (characters != null)
        {
            return;
        }

        characters = new List<CharacterData>();
        biographies = new Dictionary<string, CharacterBiographyData>();

        TextAsset table = Resources.Load<TextAsset>("Characters");
        string[] lines = CSVUtil.Lines(table.text);
        // Line 0 is the header.
        for (int i = 1; i < lines.Length; ++i)
        {
            string[] tokens = CSVUtil.Tokenise(lines[i], ',');
            if (CSVUtil.SkipLine(tokens))
            {
                continue;
            }

            CharacterData character = new CharacterData();
            character.identifier = tokens[0];
            character.displayName = CSVUtil.ParseString(tokens, 1, character.identifier);
            character.unlockCost = CSVUtil.ParseInt(tokens, 2, 0);
            character.starRating = CSVUtil.ParseInt(tokens, 3, 1);
            character.rarity = (VehiclePart.Rarity)Enum.Parse(typeof(VehiclePart.Rarity), CSVUtil.ParseString(tokens, 4, "Common"));
            characters.Add(character);

            CharacterBiographyData biography = new CharacterBiographyData();
            biography.displayName = character.displayName;
            biography.bio = CSVUtil.ParseString(tokens, 5, string.Empty);
            biography.ratingDesc = CSVUtil.ParseString(tokens, 6, string.Empty);
            biography.ratingValue = CSVUtil.ParseString(tokens, 7, string.Empty);
            biography.fact = CSVUtil.ParseString(tokens, 8, string.Empty);
            biographies[character.identifier] = biography;
        }
    }
}
