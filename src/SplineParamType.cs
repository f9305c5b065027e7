/// <summary>
/// How a spline parameter is read: a distance along the spline, or a 0..1 fraction of its length.
/// </summary>
public enum SplineParamType
{
    Distance,
    Normalized,
}
