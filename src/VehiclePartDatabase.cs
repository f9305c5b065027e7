using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vehicle parts, read once from Resources/VehicleParts. Columns: uuid, type, rarity, set
/// index, stars, display name, health, speed, swag, damage. The first part of each type in the
/// table is the one a new player starts with.
/// </summary>
public static class VehiclePartDatabase
{
    private static List<VehiclePart> parts;

    //-----------------------------------------------------------------------------------

    public static List<VehiclePart> PartList()
    {
        Load();
        return parts;
    }

    /// <summary>
    /// The parts of one type, in table order.
    /// </summary>
    public static List<VehiclePart> PartList(VehiclePart.Type type)
    {
        Load();
        return parts.FindAll(part => part.type == type);
    }

    /// <summary>
    /// Null when no part has that uuid.
    /// </summary>
    public static VehiclePart FindPart(string uuid)
    {
        Load();
        return parts.Find(part => part.uuid == uuid);
    }

    //-----------------------------------------------------------------------------------

    // The maxima are those of a whole vehicle: the best part of each type, fully upgraded, summed,
    // so a built vehicle's stat never fills more than its whole bar.

    public static int MaxHealthStat()
    {
        return MaxVehicleStat(part => part.health, VehiclePart.Type.Chassis);
    }

    public static int MaxSpeedStat()
    {
        return MaxVehicleStat(part => part.speed, VehiclePart.Type.Wheel);
    }

    public static int MaxSwagStat()
    {
        return MaxVehicleStat(part => part.swag, VehiclePart.Type.Hood);
    }

    public static int MaxDamageStat()
    {
        return MaxVehicleStat(part => part.damage, VehiclePart.Type.Weapon);
    }

    private static int MaxVehicleStat(Func<VehiclePart, int> stat, VehiclePart.Type upgradedType)
    {
        Load();
        int total = 0;
        foreach (VehiclePart.Type type in Enum.GetValues(typeof(VehiclePart.Type)))
        {
            int best = 0;
            foreach (VehiclePart part in parts)
            {
                if (part.type == type)
                {
                    int value = stat(part) + (type == upgradedType ? PlayerSaveData.MaxUpgradeLevel : 0);
                    best = Mathf.Max(best, value);
                }
            }
            total += best;
        }
        return total;
    }

    //-----------------------------------------------------------------------------------

    private static void Load()
    {
        if (parts != null)
        {
            return;
        }

        parts = new List<VehiclePart>();
        TextAsset table = Resources.Load<TextAsset>("VehicleParts");
        string[] lines = CSVUtil.Lines(table.text);
        // Line 0 is the header.
        for (int i = 1; i < lines.Length; ++i)
        {
            string[] tokens = CSVUtil.Tokenise(lines[i], ',');
            if (CSVUtil.SkipLine(tokens))
            {
                continue;
            }

            VehiclePart part = new VehiclePart();
            part.uuid = tokens[0];
            part.type = (VehiclePart.Type)Enum.Parse(typeof(VehiclePart.Type), CSVUtil.ParseString(tokens, 1, "Chassis"));
            part.rarity = (VehiclePart.Rarity)Enum.Parse(typeof(VehiclePart.Rarity), CSVUtil.ParseString(tokens, 2, "Common"));
            part.setIndex = CSVUtil.ParseInt(tokens, 3, 0);
            part.stars = CSVUtil.ParseInt(tokens, 4, 1);
            part.displayName = CSVUtil.ParseString(tokens, 5, part.uuid);
            part.health = CSVUtil.ParseInt(tokens, 6, 0);
            part.speed = CSVUtil.ParseInt(tokens, 7, 0);
            part.swag = CSVUtil.ParseInt(tokens, 8, 0);
            part.damage = CSVUtil.ParseInt(tokens, 9, 0);
            parts.Add(part);
        }
    }
}
