using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bosses, read from Resources/Bosses. Columns: type, display name, prefab name.
/// </summary>
public static class BossDatabase
{
    /// <summary>
    /// In the order a new player meets them.
    /// </summary>
    public enum Type
    {
        MrFreeze,
        PoisonIvy,
        Penguin,
        Joker,
        HarleyQuinn
    }

    private static Dictionary<Type, BossData> bosses;

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Instantiates the boss's prefab; the caller places it and starts it.
    /// </summary>
    public static GameObject CreateBoss(Type type)
    {
        return (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Bosses/" + GetBoss(type).prefabName));
    }

    public static BossData GetBoss(Type type)
    {
        Load();
        return bosses[type];
    }

    public static string DisplayName(Type type)
    {
        return GetBoss(type).displayName;
    }

    //-----------------------------------------------------------------------------------

    private static void Load()
    {
        if (bosses != null)
        {
            return;
        }

        bosses = new Dictionary<Type, BossData>();
        TextAsset table = Resources.Load<TextAsset>("Bosses");
        string[] lines = CSVUtil.Lines(table.text);
        // Line 0 is the header.
        for (int i = 1; i < lines.Length; ++i)
        {
            string[] tokens = CSVUtil.Tokenise(lines[i], ',');
            if (CSVUtil.SkipLine(tokens))
            {
                continue;
            }

            BossData boss = new BossData();
            boss.type = (Type)Enum.Parse(typeof(Type), tokens[0]);
            boss.displayName = CSVUtil.ParseString(tokens, 1, tokens[0]);
            boss.prefabName = CSVUtil.ParseString(tokens, 2, string.Empty);
            bosses[boss.type] = boss;
        }
    }
}
