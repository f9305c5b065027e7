/*
 * Holds the damage and locked materials and the flash timing, exposed through a static instance
 * that Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class MaterialSwitchSourceData : MonoBehaviour
{
    [Header("Character Select")]
    public Material lockedMaterial = null;
    [Header("Damage")]
    public Material damageMaterial = null;
    public float damageFlashDuration = 1.0f;
    public float damageFlashRate = 0.1f;

    public static MaterialSwitchSourceData instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
