/*
 * Runs the tutorial as a set of waits on player input. Trigger volumes met along the track show an
 * arrow or overlay, raise a waiting flag and pause the track objects; OnSwipe and OnSingleTap then
 * check those flags, step through the overlay pages, unpause and perform the action being taught.
 * Begin has to come first, since it clears every flag and hides the pause button, and the last
 * vehicle tap stops the tutorial and calls End to bring the HUD back.
 */
using UnityEngine;

//--------------------------------------------------------------------
// A bit of combat for infinite sidescroller
//--------------------------------------------------------------------

public class PowerUpTutorial : PowerUp
{
	//--------------------------------------------------------------------

	private Player player;
	private int projectileTutorialIndex;
	private PlayerInput.SwipeDirection swipeDirection;
	private bool waitingForSwipe;
	private bool waitingForProjectileTapToContinueA;
	private bool waitingForProjectileTapToContinueB;
	private bool waitingForProjectileLaunch;
	private bool waitingForGrappleTapToContinue;
	private bool waitingForGrappleLaunch;
	private bool waitingForVehicleTapToContinueA;
	private bool waitingForVehicleTapToContinueB;
	private bool waitingForVehicleLaunch;
    private bool hasShownVehicleTutorialA = false;

    //--------------------------------------------------------------------

    public void Awake()
	{
		isActive = false;
		player = GetComponent<Player>();
		this.type = PowerUpType.Tutorial;
    }

    //--------------------------------------------------------------------

    public override void Begin()
	{
        // A second Begin while the tutorial runs does nothing, so flags are not cleared and the
        // screens are not shown again partway through.
        if (!isActive)
        {
            TutorialScreens.Show();

			//Hide the pause button permanently (HUD is invisible)
            player.endlessRunner.hud.ShowPauseButton(false);
            
            isActive = true;

			projectileTutorialIndex = 0;
            speedMultiplier = 1.0f;
			waitingForSwipe = false;
			waitingForProjectileTapToContinueA = false;
			waitingForProjectileTapToContinueB = false;
			waitingForProjectileLaunch = false;
			waitingForGrappleTapToContinue = false;
			waitingForGrappleLaunch = false;
			waitingForVehicleTapToContinueA = false;
			waitingForVehicleTapToContinueB = false;
			waitingForVehicleLaunch = false;
        }
    }

    //--------------------------------------------------------------------

    public override void End()
	{
        // A repeated End does nothing, which matters for the last vehicle tap, where End is called
        // right after StopPowerUp.
        if (isActive)
        {
            AudioController.Play("VO_Tutorial_Worm");

            //Unhide the pause button
            player.endlessRunner.hud.ShowPauseButton(true);
            TutorialScreens.Hide();
			isActive = false;
        }
    }

    //--------------------------------------------------------------------

    public override bool CanActivate(PowerUpType type)
	{
		// Returns true for every type, so no other power-up is blocked during the tutorial.
		return true;
	}

	//--------------------------------------------------------------------

	public override void OnTriggerVolumeEnter(TriggerVolume volume)
	{
		// Obviously wait until any appropriate player response is given
		// before calling PlayerMovement actions that take place over time,
		// such as actually moving to a different lane or jumping

		// Must set appropriate flags to true and, depending on the direction
		// of the swipe, must also reset individual flags back to false

		// FLAGS: CanJump		| CanSlide		| CanChangeLanes
		//	0		0				0				0
		//	0		0				0				1
		//	0		0				1				0
		//	0		0				1				1
		//	0		1				0				0
		//	0		1				0				1
		//	0		1				1				0
		//	0		1				1				1
		//	1		0				0				0
		//	1		0				0				1
		//	1		0				1				0
		//	1		0				1				1
		//	1		1				0				0
		//	1		1				0				1
		//	1		1				1				0
		//	1		1				1				1

		bool pauseObjectsTemporarily = true;

		//--------------------------------------------------------------------

		switch (volume.type)
		{
			// Each swipe case stores the one direction OnSwipe will accept; a swipe in any other
			// direction is ignored and the objects stay paused.
			case (TriggerVolume.Type.Tutorial_SwipeUp):
			{
				TutorialScreens.ShowArrowTutorial(TutorialScreens.ArrowDirection.Up);
				waitingForSwipe = true;
				swipeDirection = PlayerInput.SwipeDirection.Up;
				AudioController.Play("VO_Tutorial_Jump");
			}
			break;

			//--------------------------------------------------------------------

			case (TriggerVolume.Type.Tutorial_SwipeDown):
			{
				TutorialScreens.ShowArrowTutorial(TutorialScreens.ArrowDirection.Down);
				waitingForSwipe = true;
				swipeDirection = PlayerInput.SwipeDirection.Down;
				AudioController.Play("VO_Tutorial_ArmyCrawl");
			}
			break;

			//--------------------------------------------------------------------

			case (TriggerVolume.Type.Tutorial_SwipeLeft):
			{
				TutorialScreens.ShowArrowTutorial(TutorialScreens.ArrowDirection.Left);
				waitingForSwipe = true;
				swipeDirection = PlayerInput.SwipeDirection.Left;
				AudioController.Play("VO_Tutorial_Left");
			}
			break;

			//--------------------------------------------------------------------

			case (TriggerVolume.Type.Tutorial_SwipeRight):
			{
				TutorialScreens.ShowArrowTutorial(TutorialScreens.ArrowDirection.Right);
				waitingForSwipe = true;
				swipeDirection = PlayerInput.SwipeDirection.Right;
				AudioController.Play("VO_Tutorial_Right");
			}
			break;

			//--------------------------------------------------------------------

			case (TriggerVolume.Type.Tutorial_UseProjectile):
			{
				// projectileTutorialIndex counts projectile volumes met since Begin, so only the
				// first one passes true as the first argument.
				TutorialScreens.ToggleProjectileOverlay(projectileTutorialIndex == 0, true);

				// Only the first projectile volume shows the two-page explanation, and later ones
				// show its second page alone, each waiting for its tap.
				waitingForProjectileTapToContinueA = (projectileTutorialIndex == 0);
				waitingForProjectileTapToContinueB = (projectileTutorialIndex != 0);
				projectileTutorialIndex += 1;

			}
			break;

			//--------------------------------------------------------------------

			case (TriggerVolume.Type.Tutorial_UseVehicleA):
			{
				// Vehicle A needs a single tap to dismiss; vehicle B's tap also ends the tutorial.
				TutorialScreens.ToggleVehicleOverlay(true, true);
				waitingForVehicleTapToContinueA = true;
			}
			break;

            //--------------------------------------------------------------------

            case (TriggerVolume.Type.Tutorial_UseVehicleB):
            {
                TutorialScreens.ToggleVehicleOverlay(false, true);
                waitingForVehicleTapToContinueB = true;
            }
            break;

            //--------------------------------------------------------------------

            case (TriggerVolume.Type.Tutorial_UseGrapple):
            {
                TutorialScreens.ToggleGrappleOverlay(true);
                waitingForGrappleTapToContinue = true;
            }
            break;
			
			//--------------------------------------------------------------------

			default:
			{
				// Volumes of any other type leave the game running and raise no waiting flag.
				pauseObjectsTemporarily = false;
			}
			break;
		}

		//--------------------------------------------------------------------

		if (pauseObjectsTemporarily)
		{
			// player.isPaused is set false after the pause call, so the player stays unpaused
			// whatever PauseObjects did to it, while the other track objects wait.
			player.endlessRunner.PauseObjects(true);
			player.isPaused = false;
		}
	}

	//--------------------------------------------------------------------

	public void OnSwipe(PlayerInput.SwipeDirection direction)
	{
		// A swipe that arrives with no swipe pending, or in the wrong direction, changes nothing.
		if (waitingForSwipe && direction == swipeDirection)
		{
			// Accepted
			TutorialScreens.HideArrowTutorial();
			player.endlessRunner.PauseObjects(false);
			waitingForSwipe = false;

			if (direction == PlayerInput.SwipeDirection.Down)
			{
				// SLIDE: Down
				flags |= Flags.CanSlide;
				// Each action is wrapped by raising its flag just before the call and clearing it
				// right after, so the permission lasts for this one tutorial-driven action only.
				player.movement.StartSlide();
				flags &= ~Flags.CanSlide;
			}
			else if (direction == PlayerInput.SwipeDirection.Up)
			{
				// JUMP: Up
				flags |= Flags.CanJump;
				player.movement.StartJump(true);
				flags &= ~Flags.CanJump;
			}
			else
			{
				// LANE CHANGE: Left or Right
				flags |= Flags.CanChangeLanes;
				// True moves left, false moves right.
				player.movement.ChangeLanes(direction == PlayerInput.SwipeDirection.Left);
				flags &= ~Flags.CanChangeLanes;
			}
		}
	}

	//--------------------------------------------------------------------
	// This cuts lots of corners. Some of the dialog boxes should only
	// be dismissable via the quit button, but we aren't using it.

	public void OnSingleTap(Vector2 screenLocation)
	{
		// The projectile steps use else-if, so one tap advances a single step: page A to page B,
		// page B to waiting for launch, then the launch tap unpauses and throws.
		if (waitingForProjectileTapToContinueA)
		{
			TutorialScreens.ToggleProjectileOverlay(true, false);
			TutorialScreens.ToggleProjectileOverlay(false, true);
			waitingForProjectileTapToContinueA = false;
			waitingForProjectileTapToContinueB = true;

		}
		else if (waitingForProjectileTapToContinueB)
		{
			TutorialScreens.ToggleProjectileOverlay(false, false);
			waitingForProjectileTapToContinueB = false;
			waitingForProjectileLaunch = true;
		}
		else if (waitingForProjectileLaunch)
		{
			player.endlessRunner.PauseObjects(false);
            player.AttemptThrowProjectile();
			waitingForProjectileLaunch = false;
		}

		// This group and the vehicle group use separate ifs from the projectile chain, so each tap
		// is checked against all three, but only one step of each pair runs per tap.
		if (waitingForGrappleTapToContinue)
		{
            // Highlight a grapple point down the level
            HUDGrapplePoint.BeginTutorial();
			TutorialScreens.ToggleGrappleOverlay(false);
			waitingForGrappleTapToContinue = false;
			waitingForGrappleLaunch = true;
        }
		else if (waitingForGrappleLaunch)
		{
            HUDGrapplePoint.HideTutorial();
            player.endlessRunner.PauseObjects(false);
			// Targets the first grapple point found among the current kit chunk's children.
			player.BeginGrapple(player.currentKit.chunk.GetComponentInChildren<TrackObjectGrappleBeamPoint>());
            // The grapple beam's Begin resets its swing length to the normal value, so the
            // tutorial length has to be applied after the grapple has started to take effect.
            player.GetComponent<PowerUpGrappleBeam>().InitialiseForTutorial();
            waitingForGrappleLaunch = false;
		}

		if (waitingForVehicleTapToContinueA)
		{
			TutorialScreens.ToggleVehicleOverlay(true, false);
			waitingForVehicleTapToContinueA = false;
			// Dismissing the first vehicle page resumes the track straight away; nothing further
			// is waited on for it.
			player.endlessRunner.PauseObjects(false);
		}
        else if (waitingForVehicleTapToContinueB)
        {
            TutorialScreens.ToggleVehicleOverlay(false, false);
            waitingForVehicleTapToContinueB = false;
            player.endlessRunner.PauseObjects(false);
            // Stops the tutorial power-up and enables the vehicle in the HUD, then End brings back
            // the pause button and hides the tutorial screens.
            player.StopPowerUp(PowerUpType.Tutorial);
            player.endlessRunner.hud.ActivateVehicle(true);
            End();
        }
	}

	//--------------------------------------------------------------------

	public void OnDoubleTap(Vector2 screenLocation)
	{
	}

	//--------------------------------------------------------------------
}
