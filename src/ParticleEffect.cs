using UnityEngine;

/// <summary>
/// Marks a particle effect in a model; the builder strips these from its vehicle preview.
/// </summary>
public class ParticleEffect : MonoBehaviour
{
}
