using UnityEngine;

/// <summary>
/// Marks the root of the DJ mode 3D background that UI3DBackgrounds creates.
/// </summary>
public class DJModeBackground : MonoBehaviour
{
}
