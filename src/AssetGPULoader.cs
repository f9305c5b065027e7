using UnityEngine;

public static class AssetGPULoader
{
    /// <summary>
    /// On the device this uploads the object's meshes and textures to the GPU at once, so the
    /// first frame it is drawn does not stall. There is no GPU here, so it does nothing.
    /// </summary>
    public static void SnapshotObject(GameObject gameObject)
    {
    }
}
