using UnityEngine;

/// <summary>
/// On the root of a character model prefab: its animator and the node holding its meshes (hidden
/// and shown by the invincibility flash).
/// </summary>
public class Character : MonoBehaviour
{
    public Animator animator;
    public GameObject meshNode;
}
