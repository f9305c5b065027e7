using UnityEngine;

//--------------------------------------------------------------------
// Turns touches into the player's actions: swipes move, taps act
//--------------------------------------------------------------------

/// <summary>
/// On the player object. A finger moved further than swipeThreshold pixels is a swipe (up jumps,
/// down slides, left and right change lanes); one lifted before that is a tap, offered first to
/// the track's tap targets and otherwise throwing a batarang. While the tutorial runs, swipes and
/// taps go to it instead.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    public enum SwipeDirection
    {
        Up,
        Down,
        Left,
        Right,
    }

    // in screen pixels
    public float swipeThreshold = 100.0f;

    private Player player;
    private PowerUpTutorial tutorial;

    private bool isTracking;
    private int trackedFingerId;
    private Vector2 touchStart;
    private bool swipeHandled;

    //--------------------------------------------------------------------

    void Awake()
    {
        player = GetComponent<Player>();
        tutorial = GetComponent<PowerUpTutorial>();
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Forgets the finger being followed, so a touch begun before a death or a pause does nothing.
    /// </summary>
    public void CancelTouch()
    {
        isTracking = false;
    }

    //--------------------------------------------------------------------

    void Update()
    {
        // No input while dead, paused or between areas.
        if (!player.alive || player.isPaused || player.IsUsingPowerUp(PowerUpType.AreaTransition))
        {
            CancelTouch();
            return;
        }

        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);

            if (touch.phase == TouchPhase.Began)
            {
                if (!isTracking)
                {
                    isTracking = true;
                    trackedFingerId = touch.fingerId;
                    touchStart = touch.position;
                    swipeHandled = false;
                }
                continue;
            }

            if (!isTracking || touch.fingerId != trackedFingerId)
            {
                continue;
            }

            switch (touch.phase)
            {
                case TouchPhase.Moved:
                {
                    // A swipe acts as soon as it is long enough, not when the finger lifts.
                    if (!swipeHandled)
                    {
                        swipeHandled = TestSwipe(touch.position);
                    }
                }
                break;

                case TouchPhase.Ended:
                {
                    if (!swipeHandled && !TestSwipe(touch.position))
                    {
                        OnTap(touch.position);
                    }
                    isTracking = false;
                }
                break;

                case TouchPhase.Canceled:
                {
                    isTracking = false;
                }
                break;
            }
        }
    }

    //--------------------------------------------------------------------

    private bool TestSwipe(Vector2 screenPosition)
    {
        Vector2 delta = screenPosition - touchStart;
        if (delta.magnitude < swipeThreshold)
        {
            return false;
        }

        // Screen y grows upwards.
        SwipeDirection direction;
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            direction = delta.x > 0.0f ? SwipeDirection.Right : SwipeDirection.Left;
        }
        else
        {
            direction = delta.y > 0.0f ? SwipeDirection.Up : SwipeDirection.Down;
        }

        OnSwipe(direction);
        return true;
    }

    //--------------------------------------------------------------------

    private void OnSwipe(SwipeDirection direction)
    {
        // The tutorial performs the action itself once the asked-for swipe comes.
        if (tutorial != null && tutorial.isActive)
        {
            tutorial.OnSwipe(direction);
            return;
        }

        switch (direction)
        {
            case SwipeDirection.Up:
                player.movement.StartJump(false);
                break;

            case SwipeDirection.Down:
                player.movement.StartSlide();
                break;

            case SwipeDirection.Left:
                player.movement.ChangeLanes(true);
                break;

            case SwipeDirection.Right:
                player.movement.ChangeLanes(false);
                break;
        }
    }

    //--------------------------------------------------------------------

    private void OnTap(Vector2 screenPosition)
    {
        if (tutorial != null && tutorial.isActive)
        {
            tutorial.OnSingleTap(screenPosition);
            return;
        }

        Ray pickRay = ScreenPointToRay(screenPosition);
        foreach (TrackInteractionPoint interactionPoint in player.endlessRunner.track.interactionPoints)
        {
            if (interactionPoint.TestInteraction(pickRay))
            {
                return;
            }
        }

        player.AttemptThrowProjectile();
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// The ray from the follow camera through a screen pixel (vertical field of view).
    /// </summary>
    private Ray ScreenPointToRay(Vector2 screenPosition)
    {
        CameraTransform cameraTransform = player.movement.followCameraController.cameraTransform;

        float halfAngle = 0.5f * cameraTransform.fieldOfView * Mathf.Deg2Rad;
        float halfHeight = Mathf.Sin(halfAngle) / Mathf.Cos(halfAngle);
        float halfWidth = halfHeight * Screen.width / Screen.height;

        float x = (2.0f * screenPosition.x / Screen.width - 1.0f) * halfWidth;
        float y = (2.0f * screenPosition.y / Screen.height - 1.0f) * halfHeight;

        Vector3 direction = Vector3.Normalize(cameraTransform.forward + cameraTransform.right * x + cameraTransform.up * y);
        return new Ray(cameraTransform.position, direction);
    }

    //--------------------------------------------------------------------
}
