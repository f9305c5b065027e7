using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hierarchy helpers; SetActive and SetLayerRecursive(GameObject) are also extension methods.
/// </summary>
public static class UnityUtil
{
    /// <summary>
    /// The particle systems that PauseObject stopped while they played, so unpausing restarts only
    /// those.
    /// </summary>
    private static HashSet<ParticleSystem> pausedParticleSystems = new HashSet<ParticleSystem>();

    /// <summary>
    /// Freezes (speed 0) or resumes (speed 1) every Animator under the object, inactive ones too,
    /// and stops or restarts the particle systems that were playing.
    /// </summary>
    public static void PauseObject(GameObject gameObject, bool pause)
    {
        foreach (Animator animator in gameObject.GetComponentsInChildren<Animator>(true))
        {
            animator.speed = pause ? 0f : 1f;
        }

        foreach (ParticleSystem particleSystem in gameObject.GetComponentsInChildren<ParticleSystem>(true))
        {
            if (pause)
            {
                if (particleSystem.isPlaying)
                {
                    particleSystem.Stop();
                    pausedParticleSystems.Add(particleSystem);
                }
            }
            else if (pausedParticleSystems.Remove(particleSystem))
            {
                particleSystem.Play();
            }
        }
    }

    /// <summary>
    /// Destroys every child of the object. Destroy takes effect at the end of the frame, so the
    /// children still count until then unless immediate is set.
    /// </summary>
    public static void DestroyAllChildren(GameObject gameObject, bool immediate = false)
    {
        Transform parent = gameObject.transform;
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject child = parent.GetChild(i).gameObject;
            if (immediate)
            {
                Object.DestroyImmediate(child);
            }
            else
            {
                Object.Destroy(child);
            }
        }
    }

    public static void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Sets the layer of the object and of everything under it.
    /// </summary>
    public static void SetLayerRecursive(GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        Transform parent = gameObject.transform;
        for (int i = 0; i < parent.childCount; i++)
        {
            SetLayerRecursive(parent.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Gives the object and everything under it the layer of layerSource.
    /// </summary>
    public static void SetLayerRecursive(this GameObject gameObject, GameObject layerSource)
    {
        SetLayerRecursive(gameObject, layerSource.layer);
    }

    /// <summary>
    /// Shows or hides the component's GameObject.
    /// </summary>
    public static void SetActive(this Component component, bool active)
    {
        component.gameObject.SetActive(active);
    }

    /// <summary>
    /// The first object named name under parent, searched depth first (parent itself excluded),
    /// inactive ones included; null when there is none.
    /// </summary>
    public static GameObject FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child.gameObject;
            }

            GameObject found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// The box round the meshes under the object, in the object's own space. An object without
    /// meshes gets a 2 x 2 x 2 box round its origin, so it can still be tapped.
    /// </summary>
    public static void CalculateBoundingBoxLocal(GameObject gameObject, out Bounds bounds)
    {
        Transform root = gameObject.transform;
        bool found = false;
        bounds = new Bounds(Vector3.zero, Vector3.zero);

        foreach (MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter>())
        {
            if (meshFilter.mesh == null)
            {
                continue;
            }

            foreach (Vector3 vertex in meshFilter.mesh.vertices)
            {
                Vector3 point = root.InverseTransformPoint(meshFilter.transform.TransformPoint(vertex));
                if (found)
                {
                    bounds.Encapsulate(point);
                }
                else
                {
                    bounds = new Bounds(point, Vector3.zero);
                    found = true;
                }
            }
        }

        if (!found)
        {
            bounds = new Bounds(Vector3.zero, new Vector3(2f, 2f, 2f));
        }
    }
}
