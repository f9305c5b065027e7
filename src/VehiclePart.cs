using UnityEngine;

/// <summary>
/// One vehicle part as read from the part table. The stat the store upgrades for the part's type
/// (health for a chassis, swag for a hood, damage for a weapon, speed for wheels) grows by one
/// per upgrade level.
/// </summary>
public class VehiclePart
{
    /// <summary>
    /// Ordered as the store tabs after the character tab.
    /// </summary>
    public enum Type
    {
        Chassis,
        Hood,
        Weapon,
        Wheel
    }

    public enum Rarity
    {
        Common,
        Rare,
        Epic
    }

    public string uuid;
    public Type type;
    public Rarity rarity;
    public Sprite icon;
    public int setIndex;            // Parts of one vehicle share a set index
    public int stars;
    public string displayName;      // English source text, translated by DisplayName()

    public int health;              // Stats before upgrades
    public int speed;
    public int swag;
    public int damage;

    //-----------------------------------------------------------------------------------

    public string DisplayName()
    {
        return LocManager.Translate(displayName, LocManager.Category.Game);
    }

    //-----------------------------------------------------------------------------------

    public int Health()
    {
        return health + UpgradeBonus(Type.Chassis);
    }

    public int Speed()
    {
        return speed + UpgradeBonus(Type.Wheel);
    }

    public int Swag()
    {
        return swag + UpgradeBonus(Type.Hood);
    }

    public int Damage()
    {
        return damage + UpgradeBonus(Type.Weapon);
    }

    //-----------------------------------------------------------------------------------

    private int UpgradeBonus(Type upgradedType)
    {
        return type == upgradedType ? PlayerSaveData.VehiclePartUpgradeLevel(this) : 0;
    }
}
