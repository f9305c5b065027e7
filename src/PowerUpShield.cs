/*
 * Wraps the player in a shield effect for a duration taken from game data and winds it down when
 * the time runs out. Begin parents the effect to the character so it moves with it, Update counts
 * down on track time and starts a separate timer particle once three seconds or less remain, and
 * End hides the effect, moves it back under the player and swaps the looping sound for the ending
 * one. CanActivate lists the power-up types allowed to start while the shield is up.
 */
using UnityEngine;

//--------------------------------------------------------------------
// A bit of combat for infinite sidescroller
//--------------------------------------------------------------------

public class PowerUpShield : PowerUp
{
	//--------------------------------------------------------------------

	private Player player;
	public GameObject shieldPFXPrefab;
	private GameObject shieldPFXInstance;
    private GameObject shieldEndingNode;
	private float shieldRemaining;

	//--------------------------------------------------------------------

	void Awake()
	{
        player = GetComponent<Player>();

		shieldPFXInstance = Instantiate(shieldPFXPrefab);
		shieldPFXInstance.transform.SetParent(transform, false);
		shieldPFXInstance.SetActive(false);

        // Timer node has a ParticleSystem
        shieldEndingNode = UnityUtil.FindChild(shieldPFXInstance.transform, "PFX_Shield_Timer");

        isActive = false;
		speedMultiplier = 1.0f;
		type = PowerUpType.Shield;
	}

	//--------------------------------------------------------------------

	public override void Begin()
	{
		isActive = true;
		shieldRemaining = GameData.CalculatePlayerShieldDuration();

        // Need to reparent to character to ensure it follows around during the shield powerup
        // Deal with it off screen when freshly reparented to avoid any artifacts when suddenly spawned in mid air
        shieldPFXInstance.transform.SetParent(player.character.transform, false);
        shieldPFXInstance.SetActive(true);
        // The timer node starts hidden so that Update's activeSelf check fires it afresh for this
        // shield.
        shieldEndingNode.SetActive(false);

        AudioController.Play("Powerup_Shield_Loop");
    }

	//--------------------------------------------------------------------

	public override void End()
	{
        if (isActive)
        {
			isActive = false;
			shieldPFXInstance.SetActive(false);
			shieldPFXInstance.transform.SetParent(player.transform, false);
            shieldEndingNode.SetActive(false);

            AudioController.Stop("Powerup_Shield_Loop");
            AudioController.Play("Powerup_Shield_End");
        }
	}

	//--------------------------------------------------------------------

	public override bool CanActivate(PowerUpType type)
	{
		// Only these four types may start alongside the shield; any other type returns false.
		return (type == PowerUpType.AreaTransition || 
                type == PowerUpType.Invincibility ||
                type == PowerUpType.GrappleBeam ||
                type == PowerUpType.Vehicle);
	}

	//--------------------------------------------------------------------

	public void Update()
	{
		if (isActive)
		{
			// Count down
			shieldRemaining -= Track.deltaTime;

			// The activeSelf test makes this run once per shield, and Clear before Play drops
			// particles left from an earlier run. If the duration starts at 3 or less, it fires on
			// the first Update.
			if (shieldRemaining <= 3.0f && !shieldEndingNode.activeSelf)
			{
				shieldEndingNode.SetActive(true);
				var pfxController = shieldEndingNode.GetComponent<ParticleSystem>();
				pfxController.Clear();
				pfxController.Play();
            }

			if (shieldRemaining <= 0.0f)
			{
				End();
			}
		}
	}
	
	//--------------------------------------------------------------------
}
