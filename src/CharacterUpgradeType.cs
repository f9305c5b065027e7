/// <summary>
/// The character boosts sold in the store, one store row each in this order.
/// </summary>
public enum CharacterUpgradeType
{
    Batarangs,
    Magnet,
    Shield
}
