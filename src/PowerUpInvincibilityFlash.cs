/*
 * Makes the player's character flash on and off while a countdown runs, then leaves it visible.
 * Begin caches the character's mesh node and fills the timer, each Update subtracts track time and
 * shows or hides the mesh by how many flash intervals have passed, and End turns the mesh back on
 * once the timer runs out.
 */
using UnityEngine;

//--------------------------------------------------------------------
// A bit of combat for infinite sidescroller
//--------------------------------------------------------------------

public class PowerUpInvincibilityFlash : PowerUp
{
	private Player player;
	private GameObject playerCharacterMesh;
	public float totalDuration = 3.0f;
	public float flashInterval = 0.2f;
	private float remaining;

	//--------------------------------------------------------------------

	void Awake()
	{
		isActive = false;
		speedMultiplier = 1.0f;
		type = PowerUpType.Invincibility;
	}

	//--------------------------------------------------------------------

	public override void Begin()
	{
		isActive = true;
		remaining = totalDuration;

		// Cache player off at this point
		player = GetComponent<Player>();
		playerCharacterMesh = player.character.meshNode;
	}

	//--------------------------------------------------------------------

	public override void End()
	{
		if (isActive)
		{
			playerCharacterMesh.SetActive(true);
			isActive = false;
		}
	}

	//--------------------------------------------------------------------

	public override bool CanActivate(PowerUpType type)
	{
		// Returns true for every type, so this power-up never blocks another one from starting.
		return true;
	}

	//--------------------------------------------------------------------

	void Update()
	{
		if (isActive)
		{
			remaining -= Track.deltaTime;

			if (remaining <= 0.0f)
			{
				End();
			}
			else
			{
				// Flash the character
				int count = (int) ((totalDuration - remaining) / flashInterval);
				// Whole intervals elapsed so far, truncated: with totalDuration 3 and
				// flashInterval 0.2, remaining 2.7 gives 0.3 / 0.2 = 1, which is odd, so the mesh
				// is hidden; even counts show it.
				playerCharacterMesh.SetActive(count % 2 == 0);
			}
		}
	}

	//--------------------------------------------------------------------
}
