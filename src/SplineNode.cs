using UnityEngine;

/// <summary>
/// A marked point on a kit (a child of the kit prefab), such as where a junction branches. Its
/// distance along a lane comes from TrackKit.GetSplineNodeDistance.
/// </summary>
public class SplineNode : MonoBehaviour
{
}
