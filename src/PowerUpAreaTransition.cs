using UnityEngine;

//--------------------------------------------------------------------
// The cutscene between two areas, played after a boss is destroyed
//--------------------------------------------------------------------

public class PowerUpAreaTransition : PowerUp
{
    public float cutsceneDuration = 3.0f;

    private Player player;
    private float cutsceneRemaining;
    private bool waitingForSecondFadeOut;

    // While this is set the player stands in the cutscene node and does not run the track.
    public bool isPlayingCutscene { get; private set; }

    //--------------------------------------------------------------------

    void Awake()
    {
        player = GetComponent<Player>();
        isActive = false;
        speedMultiplier = 1.0f;
        type = PowerUpType.AreaTransition;
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Reports the area just finished, then fades out; the runner's first fade-out callback swaps
    /// the track for the cutscene.
    /// </summary>
    public override void Begin()
    {
        isActive = true;
        speedMultiplier = 1.0f;
        isPlayingCutscene = false;
        waitingForSecondFadeOut = false;

        GoalDatabase.CompleteTrackArea(player.endlessRunner.track.CurrentArea(), player.deathsInArea);
        player.deathsInArea = 0;

        FullScreenFadeOut.Show(player.endlessRunner.OnAreaTransitionFirstFadeOutCompleted);
    }

    //--------------------------------------------------------------------

    public override void End()
    {
        if (isActive)
        {
            isActive = false;
            speedMultiplier = 1.0f;
            isPlayingCutscene = false;
            waitingForSecondFadeOut = false;
        }
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Called by the runner once the screen is black, before it moves the player under the
    /// cutscene node (keeping the local pose set here).
    /// </summary>
    public void OnFirstFadeOutCompleted()
    {
        // The grapple and the vehicle belong to the track that is being left.
        player.StopPowerUp(PowerUpType.GrappleBeam);
        player.StopPowerUp(PowerUpType.Vehicle);
        player.movement.CancelJump();

        speedMultiplier = 0.0f;
        isPlayingCutscene = true;
        cutsceneRemaining = cutsceneDuration;

        player.transform.localPosition = Vector3.zero;
        player.transform.localRotation = Quaternion.identity;
        player.character.animator.Play("Run", 0, 0.0f);
    }

    //--------------------------------------------------------------------

    /// <summary>
    /// Called by the runner once the screen is black again, before it rebuilds the track.
    /// </summary>
    public void OnSecondFadeOutCompleted()
    {
        End();
    }

    //--------------------------------------------------------------------

    void Update()
    {
        if (!isPlayingCutscene || waitingForSecondFadeOut)
        {
            return;
        }

        cutsceneRemaining -= Track.deltaTime;

        if (cutsceneRemaining <= 0.0f)
        {
            waitingForSecondFadeOut = true;
            FullScreenFadeOut.Show(player.endlessRunner.OnAreaTransitionSecondFadeOutCompleted);
        }
    }

    //--------------------------------------------------------------------
}
