/*
 * Puts the player in a vehicle that ramps the track speed multiplier up over time. Begin switches
 * to the vehicle model, clears its collision state, cancels any jump and sets a top multiplier
 * from the vehicle's speed stat; each Update advances the elapsed time, eases the multiplier
 * toward that top value along the ramp-up curve and spins the wheels, and End switches back to the
 * character.
 */
using UnityEngine;

//--------------------------------------------------------------------
// A bit of combat for infinite sidescroller
//--------------------------------------------------------------------

public class PowerUpVehicle : PowerUp
{
	//--------------------------------------------------------------------

	private Player player;
	private bool isTutorialMode;

	// Speed
	public float baseSpeedMultiplier = 2.0f;
	[Header("Speed")]
	public AnimationCurve speedRampUp;
	public AnimationCurve speedRampDown;
	public float speedMultiplierPerVehicleStat = 0.25f;
	private float maxSpeedMultiplier;

	//--------------------------------------------------------------------

	public float elapsed { get; private set; }

	// Timing
	[Header("Timing")]
	public float durationTutorial = 5.0f;

	//--------------------------------------------------------------------

	void Awake()
	{
		player = GetComponent<Player>();
		type = PowerUpType.Vehicle;
	}

	//--------------------------------------------------------------------

	public override void Begin()
	{
		// Switch the player over to the vehicle rendering
		player.SwitchToVehicle();
		player.vehicle.ResetCollisionState();
		player.movement.CancelJump();

		elapsed = 0.0f;
		isActive = true;
		isTutorialMode = false;
		AudioController.Play("Batmobile_Start");

		// Speed calculations
		float speedDelta = player.vehicle.speed * speedMultiplierPerVehicleStat;
		// With base 2 and 0.25 per stat point, a vehicle speed of 4 gives 2 + 4 × 0.25 = 3.
		maxSpeedMultiplier = baseSpeedMultiplier + speedDelta;
		GoalDatabase.VehicleChosen();
	}

    //--------------------------------------------------------------------

    public override void End()
	{
        if (isActive)
		{
			isActive = false;
			player.SwitchToCharacter();
			AudioController.Play("Batmobile_Stop");
			AudioController.Stop("Batmobile_Start");
		}
	}

    //--------------------------------------------------------------------

    void Update()
	{
		if (!isActive)
		{
			return;
		}

		// Ramp up track speed
		elapsed += Track.deltaTime;

		float rampUp = speedRampUp.Evaluate(elapsed);
		// The curve is sampled at elapsed seconds, and Lerp clamps its factor to 0–1, so the
		// multiplier stays between 1 and maxSpeedMultiplier whatever the curve returns.
		speedMultiplier = Mathf.Lerp(1.0f, maxSpeedMultiplier, rampUp);

		// Update wheel spin
		float wheelSpinMagnitude = player.speed * 360.0f;
		// player.speed times 360 is passed as the spin amount, so a speed of 0.5 gives 180.
		player.vehicle.UpdateWheelRotation(wheelSpinMagnitude);
	}

	//--------------------------------------------------------------------

	public override void OnChangeLanes(bool moveLeft)
	{
		// Fake acceleration boost in sync with lane moving, for now
		player.vehicle.chassisAnimator.Play(moveLeft ? "Boost_Left" : "Boost_Right", 0, 0.0f);
	}

	//--------------------------------------------------------------------

	public void SetTutorialMode()
	{
		isTutorialMode = true;
	}

	//--------------------------------------------------------------------
}
