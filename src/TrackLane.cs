/// <summary>
/// The three lanes of a kit. Values are used as lane indices 0..2.
/// </summary>
public enum TrackLane
{
    Left = 0,
    Middle = 1,
    Right = 2,
}
