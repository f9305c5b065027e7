/*
 * A tappable region defined by the local bounding box of a parent object, computed once at
 * construction; a pick ray is moved into the parent's local space and tested against that box
 * while the point is active, firing the tap callback on a hit.
 */
using UnityEngine;

public class TrackInteractionPoint 
{
    public delegate void OnSingleTap(TrackInteractionPoint interactionPoint);

    public GameObject parentObject;
    public Bounds localBoundingBox;
    public OnSingleTap onSingleTap;
    public Color debugColour = Color.white;

    public bool isCurrentlyActive;

    public TrackInteractionPoint(GameObject parentObject, OnSingleTap onSingleTap)
    {
        this.parentObject = parentObject;
        this.onSingleTap = onSingleTap;

        UnityUtil.CalculateBoundingBoxLocal(parentObject, out localBoundingBox);
    }

    public bool TestInteraction(Ray pickRay)
    {
        if (isCurrentlyActive)
        {
			// Moving the ray into local space lets the axis-aligned local box be tested even when
			// the parent is rotated.
			var localRay = new Ray(parentObject.transform.InverseTransformPoint(pickRay.origin), parentObject.transform.InverseTransformDirection(pickRay.direction));

			if (localBoundingBox.IntersectRay (localRay)) {
				if (onSingleTap != null) {
					onSingleTap (this);
				}
				// A hit returns true even when no callback is set.
				return true;
			}
        }

        return false;
    }

    public void OnDrawGizmos()
    {
        if (isCurrentlyActive)
        {
            DebugUtil.DrawLocalBoundingBox(localBoundingBox, parentObject.transform, debugColour);
        }
    }
}
