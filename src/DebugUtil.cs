using UnityEngine;

public static class DebugUtil
{
    /// <summary>
    /// Draws the 12 edges of a box given in the transform's local space, in world space.
    /// </summary>
    public static void DrawLocalBoundingBox(Bounds bounds, Transform transform, Color color)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        // Corner i takes max on x for bit 0, on y for bit 1 and on z for bit 2.
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            Vector3 local = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
            corners[i] = transform.TransformPoint(local);
        }

        Gizmos.color = color;
        // An edge joins two corners that differ in one bit.
        for (int i = 0; i < 8; i++)
        {
            for (int bit = 1; bit < 8; bit <<= 1)
            {
                if ((i & bit) == 0)
                {
                    Gizmos.DrawLine(corners[i], corners[i | bit]);
                }
            }
        }
    }
}
