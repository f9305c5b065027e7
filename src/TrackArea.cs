/// <summary>
/// The track's environments. Values are parsed by name and used as 0-based column indices, so the
/// order matters: track difficulties, object mappings and goals read them in this order.
/// </summary>
public enum TrackArea
{
    Batcave,
    Gotham,
    Rooftops,
    Arkham,
}
