/// <summary>
/// One boss as read from the boss table: what the HUD shows when the boss arrives.
/// </summary>
public class BossData
{
    public BossDatabase.Type type;
    public string displayName;      // English source text
    public string prefabName;       // Prefab loaded as "Bosses/" + prefabName
}
