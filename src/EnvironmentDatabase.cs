/// <summary>
/// Keeps which environment (lighting and scenery set) is in force: a track area's while
/// running, a menu screen's in the interface. There is no renderer to apply it to: it is only
/// kept.
/// </summary>
public static class EnvironmentDatabase
{
    public enum Type
    {
        Batcave,
        Gotham,
        Rooftops,
        Arkham,
        UI_Builder,
        UI_CostumeSelect,
        UI_TitleScreen,
        UI_ToyViewer
    }

    public static Type current { get; private set; }

    private static Type cached;

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Switches to the environment; unless forced, asking for the one in force does nothing.
    /// </summary>
    public static void Trigger(Type type, bool force)
    {
        if (!force && type == current)
        {
            return;
        }
        current = type;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Remembers the environment in force before an interface screen (DJ mode) takes over.
    /// </summary>
    public static void CacheInterfaceEnvironmentParameters()
    {
        cached = current;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Puts back the environment remembered by CacheInterfaceEnvironmentParameters.
    /// </summary>
    public static void RestoreEnvironmentParameters()
    {
        Trigger(cached, true);
    }
}
