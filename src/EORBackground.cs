using UnityEngine;

/// <summary>
/// Marks the root of the end-of-round 3D background that UI3DBackgrounds creates.
/// </summary>
public class EORBackground : MonoBehaviour
{
}
