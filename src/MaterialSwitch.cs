/*
 * Swaps the materials on the mesh and skinned mesh renderers under this object between their
 * cached originals and a replacement material from MaterialSwitchSourceData. The replacement
 * either flashes on and off for a set time or holds steadily. Awake caches the renderers and their
 * original material arrays. SetState builds replacement arrays that match those originals index
 * for index, then applies or restores them. Update drives the Damage flash until its duration runs
 * out, then drops back to Idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialSwitch : MonoBehaviour
{
    /// <summary>
    /// Idle shows the originals, Damage flashes the damage material from Update, and Locked holds
    /// the locked material with no timing.
    /// </summary>
    public enum State
    {
        Idle,
        Damage,
        Locked
    }

    private MaterialSwitchSourceData sourceData = null;

    /// <summary>
    /// Renderer slot i pairs with originalMaterials[i] and newMaterials[i]; shadow renderers are
    /// nulled rather than removed so this pairing holds.
    /// </summary>
    private List<MeshRenderer> meshRenderers = null;
    private List<Material[]> originalMaterials = null;
    private List<Material[]> newMaterials = null;

    private List<SkinnedMeshRenderer> skinnedMeshRenderers = null;
    private List<Material[]> originalSkinnedMaterials = null;
    private List<Material[]> newSkinnedMaterials = null;

    private State state = State.Idle;
    private float elapsed = 0.0f;
    private float duration = 0.0f;
    private float rate = 0.0f;
    /// <summary>
    /// Whether the replacement is currently applied during a flash, so Update only reassigns
    /// materials when the phase changes.
    /// </summary>
    private bool usingAlternateMaterial = false;

    private void Awake()
    {
        // Read once here, so MaterialSwitchSourceData.instance must already be set; if it is null,
        // SetState for Damage or Locked throws.
        sourceData = MaterialSwitchSourceData.instance;
        CacheMaterials(gameObject);
    }

    private void Update()
    {
        elapsed += Track.deltaTime;

        switch (state)
        {
            case State.Damage:
                {
                    if (elapsed >= duration)
                    {
                        // Going to Idle restores the originals, so a flash never ends on the
                        // replacement.
                        SetState(State.Idle);
                    }
                    else
                    {
                        // Counts whole rate-length intervals since the flash began and uses the
                        // odd ones for the replacement. With rate 0.1, elapsed 0.15 gives interval
                        // 1 (replacement) and 0.25 gives interval 2 (originals).
                        bool shouldBeUsingAlternateMaterial = (((int)(elapsed / rate)) % 2 == 1);
                        if (shouldBeUsingAlternateMaterial != usingAlternateMaterial)
                        {
                            if (shouldBeUsingAlternateMaterial)
                            {
                                SetAlternateMaterials();
                            }
                            else
                            {
                                RestoreMaterials();
                            }

                            usingAlternateMaterial = shouldBeUsingAlternateMaterial;
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Needs newMaterials built for the current cache; SetState generates it before Damage or
    /// Locked can reach this.
    /// </summary>
    private void SetAlternateMaterials()
    {
        for (int meshLoop = 0; meshLoop < meshRenderers.Count; meshLoop++)
        {
            // Skips the nulled shadow slots, and also renderers Unity has since destroyed.
            if (meshRenderers[meshLoop])
            {
                meshRenderers[meshLoop].sharedMaterials = newMaterials[meshLoop];
            }
        }
        for (int skinnedMeshLoop = 0; skinnedMeshLoop < skinnedMeshRenderers.Count; skinnedMeshLoop++)
        {
            if (skinnedMeshRenderers[skinnedMeshLoop])
            {
                skinnedMeshRenderers[skinnedMeshLoop].sharedMaterials = newSkinnedMaterials[skinnedMeshLoop];
            }
        }
    }

    public void RestoreMaterials()
    {
        for (int meshLoop = 0; meshLoop < meshRenderers.Count; meshLoop++)
        {
            if (meshRenderers[meshLoop])
            {
                meshRenderers[meshLoop].sharedMaterials = originalMaterials[meshLoop];
            }
        }
        for (int skinnedMeshLoop = 0; skinnedMeshLoop < skinnedMeshRenderers.Count; skinnedMeshLoop++)
        {
            if (skinnedMeshRenderers[skinnedMeshLoop])
            {
                skinnedMeshRenderers[skinnedMeshLoop].sharedMaterials = originalSkinnedMaterials[skinnedMeshLoop];
            }
        }
    }

    /// <summary>
    /// Collects every renderer under source, inactive ones included, and stores its current shared
    /// materials as the originals. Calling it again replaces the cache, so SetState must run again
    /// before switching to keep the replacement lists the same length.
    /// </summary>
    public void CacheMaterials(GameObject source)
    {
        meshRenderers = new List<MeshRenderer>(source.GetComponentsInChildren<MeshRenderer>(true));
        skinnedMeshRenderers = new List<SkinnedMeshRenderer>(source.GetComponentsInChildren<SkinnedMeshRenderer>(true));

        originalMaterials = new List<Material[]>();
        originalSkinnedMaterials = new List<Material[]>();

        foreach (MeshRenderer mesh in meshRenderers)
        {
            originalMaterials.Add(mesh.sharedMaterials);
        }
        foreach (SkinnedMeshRenderer mesh in skinnedMeshRenderers)
        {
            originalSkinnedMaterials.Add(mesh.sharedMaterials);
        }

        // Names containing "shadow" in any case are nulled only after their originals are stored,
        // so indices stay aligned but those renderers are never switched.
        for (int meshLoop = 0; meshLoop < meshRenderers.Count; meshLoop++)
        {
            if (meshRenderers[meshLoop].name.ToLower().Contains("shadow"))
            {
                meshRenderers[meshLoop] = null;
            }
        }
        for (int skinnedMeshLoop = 0; skinnedMeshLoop < skinnedMeshRenderers.Count; skinnedMeshLoop++)
        {
            if (skinnedMeshRenderers[skinnedMeshLoop].name.ToLower().Contains("shadow"))
            {
                skinnedMeshRenderers[skinnedMeshLoop] = null;
            }
        }
    }

    public void DebugCachedMaterials()
    {
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            if (meshRenderer)
            {
                Debug.Log("[MaterialSwitch] renderer: " + meshRenderer.name);
            }
        }
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            if (skinnedMeshRenderer)
            {
                Debug.Log("[MaterialSwitch] skinned: " + skinnedMeshRenderer.name);
            }
        }
    }

    /// <summary>
    /// Resets the timer and flash phase on every call, so re-entering Damage restarts its full
    /// duration.
    /// </summary>
    public void SetState(State newState)
    {
        state = newState;
        elapsed = 0.0f;
        usingAlternateMaterial = false;

        switch (state)
        {
            case State.Idle:
                {
                    RestoreMaterials();
                    break;
                }
            case State.Damage:
                {
                    // Damage puts the one damage material in every slot; the first swap happens in
                    // Update after one rate interval, not here.
                    GenerateMaterialLists(sourceData.damageMaterial, false);
                    duration = sourceData.damageFlashDuration;
                    rate = sourceData.damageFlashRate;
                    break;
                }
            case State.Locked:
                {
                    // Locked builds a separate copy per slot carrying that slot's original texture
                    // and applies it at once; Update has no Locked case, so it stays until the
                    // next SetState.
                    GenerateMaterialLists(sourceData.lockedMaterial, true);
                    SetAlternateMaterials();
                    break;
                }
        }
    }

    private void GenerateMaterialLists(Material material, bool copyTexturesAcross)
    {
        newMaterials = GenerateMaterialList(material, originalMaterials, copyTexturesAcross);
        newSkinnedMaterials = GenerateMaterialList(material, originalSkinnedMaterials, copyTexturesAcross);
    }

    /// <summary>
    /// Returns arrays with the same lengths as originalMaterials. Without copying, every slot
    /// references the given material itself; with copying, each slot gets its own new clone.
    /// </summary>
    private List<Material[]> GenerateMaterialList(Material material, List<Material[]> originalMaterials, bool copyTexturesAcross)
    {
        List<Material[]> newMaterials = new List<Material[]>();

        string[] possibleTextureNames = new string[] { "_MainTex", "_Diffuse", "_DiffuseMap" };
        string textureName = "_Diffuse";
        for (int meshLoop = 0; meshLoop < originalMaterials.Count; meshLoop++)
        {
            newMaterials.Add(new Material[originalMaterials[meshLoop].Length]);

            for (int matLoop = 0; matLoop < originalMaterials[meshLoop].Length; matLoop++)
            {
                if (copyTexturesAcross)
                {
                    newMaterials[meshLoop][matLoop] = new Material(material);
                    for (int textureNameLoop = 0; textureNameLoop < possibleTextureNames.Length; textureNameLoop++)
                    {
                        // Uses the first of the three names that the original has, copying its
                        // texture, scale and offset into the clone's _Diffuse; if none match, the
                        // clone keeps its own texture.
                        if (originalMaterials[meshLoop][matLoop].HasProperty(possibleTextureNames[textureNameLoop]))
                        {
                            newMaterials[meshLoop][matLoop].SetTexture(textureName, originalMaterials[meshLoop][matLoop].GetTexture(possibleTextureNames[textureNameLoop]));
                            newMaterials[meshLoop][matLoop].SetTextureScale(textureName, originalMaterials[meshLoop][matLoop].GetTextureScale(possibleTextureNames[textureNameLoop]));
                            newMaterials[meshLoop][matLoop].SetTextureOffset(textureName, originalMaterials[meshLoop][matLoop].GetTextureOffset(possibleTextureNames[textureNameLoop]));
                            break;
                        }
                    }
                }
                else
                {
                    newMaterials[meshLoop][matLoop] = material;
                }
            }
        }

        return newMaterials;
    }
}
