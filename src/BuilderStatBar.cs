using UnityEngine;

/// <summary>
/// One stat bar of the builder. Builder drives it from its own Update, so it is a plain class.
/// </summary>
[System.Serializable]
public class BuilderStatBar
{
	public Transform bar;						// Scaled along x from 0 (empty) to 1 (full)
	public float speed = 2.0f;					// Scale change per second while moving to the target

	private float currentScale;
	private float targetScale;

	// Sets the target scale; immediate jumps there instead of moving over the next frames
	public void SetScale(float target, bool immediate)
	{
		targetScale = target;
		if (immediate)
		{
			currentScale = target;
			ApplyScale();
		}
	}

	// Moves the current scale toward the target
	public void Update()
	{
		currentScale = Mathf.MoveTowards(currentScale, targetScale, speed * Time.deltaTime);
		ApplyScale();
	}

	void ApplyScale()
	{
		Vector3 scale = bar.localScale;
		bar.localScale = new Vector3(currentScale, scale.y, scale.z);
	}
}
