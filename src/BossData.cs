/// <summary>
/// One boss as read from the boss table: the name the goals show, and its prefab.
/// </summary>
public class BossData
{
    public BossDatabase.Type type;
    public string displayName;      // English source text
    public string prefabName;       // Prefab loaded as "Bosses/" + prefabName
}
