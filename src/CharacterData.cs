using UnityEngine;

/// <summary>
/// One playable character as read from the character table.
/// </summary>
public class CharacterData
{
    public string identifier;
    public string displayName;
    public int unlockCost;
    public int starRating;
    public VehiclePart.Rarity rarity;

    /// <summary>
    /// Instantiates the character's model prefab, "Characters/" + identifier.
    /// </summary>
    public GameObject Create()
    {
        return (GameObject)Object.Instantiate(Resources.Load<GameObject>("Characters/" + identifier));
    }
}
