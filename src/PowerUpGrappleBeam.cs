using UnityEngine;

//--------------------------------------------------------------------
// A bit of combat for infinite sidescroller
//--------------------------------------------------------------------

public class PowerUpGrappleBeam : PowerUp
{
    /// <summary>
    /// Phases run in declaration order, Launch to Pull to Swing to Fall, and each one resets
    /// stateTimer to zero on entry.
    /// </summary>
    private enum State
    {
        Launch,
        Pull,
        Swing,
        Fall,
    };

	//--------------------------------------------------------------------

	// Some nodes
	public GameObject projectilePrefab;
	private GameObject projectileInstance;
	public GameObject weaponPrefab;
	private GameObject weaponInstance;
	
	// Characteristics of the power-up
	public float launchSpeed = 10.0f;
    public float pullSpeed = 2.0f;
    public float swingSpeed = 1.0f;
    public float fallLaunchAngle = 45.0f; // in degrees
    private Vector3 fallLaunchPosition;
    private Vector3 fallLaunchTarget;
    private Vector3 fallLaunchDirectionXZ;
    private float fallLaunchSpeed;
    public float fallGravity = 10.0f;
    public float fallSpeedMultiplier = 1.0f;
    public AnimationCurve offsetCurve;
	public float offsetCurveScale;
	private float offsetCurveScaleFinal;
    public float beamLengthDuringSwing = 2.0f;
    public float beamLengthDuringSwingTutorial = 5.0f;

    // Rope rendering
    [Header("Rope")]
    public Material ropeMaterial;
    public Color ropeVertexColour;
    public float ropeRadius = 0.25f;
	public float ropeTextureScale = 1.0f;
    private GameObject ropeInstance;
    private Mesh ropeMesh;
    private MeshRenderer ropeMeshRenderer;
    private Vector3[] ropeVertices;
    private Vector2[] ropeUVs;
    private Color[] ropeColours;

    // Analytical state updates
    private float launchDuration;
	private float pullStartHeight;
    private float pullDestinationHeight;
	private float pullDuration;
    private float swingDuration;
    private float swingStartAngle;
    private float swingDestAngle;
    private float swingBeamLength;

	private Player player;
	private TrackObjectGrappleBeamPoint target;

	// State
	private State state;
	private float stateTimer;
	private Vector3 beamEndPosition;
    private FollowCameraController followCamera;

	//--------------------------------------------------------------------

	void Awake()
	{
		isActive = false;
		speedMultiplier = 1.0f;
		type = PowerUpType.GrappleBeam;
		
		// The projectile and weapon are created once here and only reparented or toggled after
		// that, so Begin and End never instantiate or destroy them.
		projectileInstance = Instantiate(projectilePrefab);
		projectileInstance.transform.SetParent(transform, false);
		// Start off disabled
		projectileInstance.transform.SetActive(false);

        weaponInstance = Instantiate(weaponPrefab);
        weaponInstance.transform.SetParent(transform, false);
        weaponInstance.transform.SetActive(false);

        // The rope object is created without a parent, so OnDestroy has to destroy it explicitly.
        GenerateRopeMesh();
    }

    //--------------------------------------------------------------------

    void OnDestroy()
    {
        if (ropeInstance != null)
        {
            // The mesh and the material copy were made for this rope and go with it.
            Destroy(ropeMesh);
            Destroy(ropeMeshRenderer.sharedMaterial);
            Destroy(ropeInstance);
            ropeInstance = null;
        }
    }

    //--------------------------------------------------------------------

    public void SetTarget(TrackObjectGrappleBeamPoint target)
	{
		this.target = target;
	}

	//--------------------------------------------------------------------

	public override void Begin()
	{
        if (target != null)
        {
            // Moving into the launch state
            state = State.Launch;
            stateTimer = 0.0f;

            // A multiplier of zero holds the track still while the projectile flies, and Pull and
            // Swing later replace it with pullSpeed and swingSpeed.
            speedMultiplier = 0.0f;
            isActive = true;

            player = GetComponent<Player>();

            // Weapon instance parent to the player so locator locations can be tracked easily
            weaponInstance.transform.SetParent(UnityUtil.FindChild(player.transform, "LOCATOR_Weapon").transform, false);
            weaponInstance.SetActive(true);
            projectileInstance.SetActive(true);
            AudioController.Play("Grapple_Fire");

            // Randomly inverted so player
            offsetCurveScaleFinal = offsetCurveScale * ((Random.value < 0.5f) ? 1.0f : -1.0f);

            // Analytically precompute time taken to move through different states
            Vector3 beamSource = weaponInstance.transform.position;
            Vector3 beamTarget = target.AttachmentPointWorldSpace(player.lane);
            // The launch runs at constant speed, so a target 20 units away with launchSpeed 10
            // takes 2 seconds.
            launchDuration = Vector3.Magnitude(beamTarget - beamSource) / launchSpeed;
            // This resets the swing length on every Begin, so InitialiseForTutorial only takes
            // effect when it is called after Begin.
            swingBeamLength = beamLengthDuringSwing;

            // Camera profile
            followCamera = this.player.movement.followCameraController;
            followCamera.InterpolateToProfile(CameraProfileType.GrappleFire);
            
            ropeInstance.SetActive(true);
        }
        else
		{
			Debug.Log ("[PowerUpGrappleBeam] no grapple target set");
		}
	}

	//--------------------------------------------------------------------

	public override void End()
	{
        // The isActive guard makes End safe to call twice, because the Fall state calls End and
        // outside callers may call it too.
        if (isActive)
		{
			// Disable all rendering objects
			weaponInstance.transform.SetParent(transform, false);
			weaponInstance.SetActive(false);
			projectileInstance.SetActive(false);

			isActive = false;
			target = null;

			ropeInstance.SetActive(false);
		}
	}

    //--------------------------------------------------------------------

    public void InitialiseForTutorial()
    {
        // This overrides the length that Begin set, so it has to be called after Begin, as the
        // tutorial does.
        swingBeamLength = beamLengthDuringSwingTutorial;
    }

    //--------------------------------------------------------------------

    public void Update()
	{
		// Only update if we're active
		if (!isActive)
		{
			return;
		}

		// Update the timer
		stateTimer += Track.deltaTime;

		// Calculate the beam source and target
		Vector3 beamSource = weaponInstance.transform.position;
		// The attachment point is read again every frame, so the rope and the phases follow the
		// player's current lane.
		Vector3 beamTarget = target.AttachmentPointWorldSpace(player.lane);

		switch (state)
		{
			case State.Launch :
			{
				if (stateTimer >= launchDuration)
				{
					// Progress into pull state
					state = State.Pull;
					stateTimer = 0.0f;

                    // Work out the character's new position and the points on the 'surface' that collides with the swing circle

                    // Direction from the target point to the character's y=0 intersect. Will be used to calculate intersect with sphere surface
                    Vector3 directionFromTarget = Vector3.Normalize(beamSource - beamTarget);

                    // Find collision point between character position and beam target
					Vector3 swingEndPoint = beamTarget + directionFromTarget * swingBeamLength;

                    // Analytically record the start and end position of the 'pull' state
                    pullStartHeight = player.transform.position.y;
                    // This subtracts the weapon's height above the player's root, so the weapon
                    // lands on the swing point rather than the root.
                    pullDestinationHeight = swingEndPoint.y - (beamSource.y - player.transform.position.y);
                    float trackSpeed = player.endlessRunner.track.CurrentDifficultySpeed();
                    float slowedDownTrackSpeed = trackSpeed * pullSpeed;
                    // The duration comes from z distance over slowed track speed, so a pullSpeed
                    // or difficulty speed of zero divides by zero.
                    pullDuration = Mathf.Abs(swingEndPoint.z) / slowedDownTrackSpeed;

                    // Apply the animation trigger
					speedMultiplier = pullSpeed;
					player.character.animator.SetTrigger("Grapple");

					// Camera zoom
                    followCamera.InterpolateToProfile(CameraProfileType.GrapplePull);
				}
				else
				{
                    // Projectile prefab moves toward target
					beamEndPosition = Vector3.Lerp(beamSource, beamTarget, stateTimer / launchDuration);
					projectileInstance.transform.position = beamEndPosition;
					projectileInstance.transform.LookAt(beamTarget);
				}
			}
			break;

            case State.Pull :
                {
					// Both the character and projectile prefab move

					if (stateTimer >= pullDuration)
					{
                        // Progress the state to the 'swing' state
                        state = State.Swing;
						stateTimer = 0.0f;

                        // Record analytical details for the swing

                        // Determine the angle of the positions (measured in radians). The angle
                        // begins from our start position ('u' vector) and rotates toward our target
                        // position ('v' vector). Our swing thus involves a transition through some rotation of z and x
                        Vector3 directionFromTarget = Vector3.Normalize(beamSource - beamTarget);
                        // The start angle is measured from world forward, in radians from 0 to pi.
                        swingStartAngle = Mathf.Acos(Vector3.Dot(directionFromTarget, Vector3.forward));

                        // End of the swing will be in negative x region. We calculate the angle of rotation using the cos(angle)
                        // equation for the sphere
                        swingDestAngle = 3.0f * (Mathf.PI / 4.0f);

                        // Our initial conditions are characterised as a function of z on the graph, so we 
                        // need to be able to go back from z = cos(angle) to angle
                        float swingDestAngleCosinePart = swingDestAngle - (Mathf.PI / 2.0f);

                        // Work out the z position for our end point on the sphere
                        float endPositionSwingSphereZ = Mathf.Sin(swingDestAngleCosinePart) * swingBeamLength;

                        // Determine the the z coordinate for our target position
                        float swingEndZPosition = beamTarget.z - endPositionSwingSphereZ;

                        // Record duration taken to complete the swing (at speed modified by the track, and additional factor)
                        float speedAlongTrack = player.endlessRunner.track.CurrentDifficultySpeed();
                        float slowedDownTrackSpeed = speedAlongTrack * swingSpeed;
                        swingDuration = Mathf.Abs(swingEndZPosition) / slowedDownTrackSpeed;
                        this.speedMultiplier = swingSpeed;

						// Camera zoom
                        followCamera.InterpolateToProfile(CameraProfileType.GrappleSwing);
					}
					else
					{
                        // Height: interpolate between the y start and y offset analytically calculated in 'Pull' state
                        player.movement.OverrideHeight(Mathf.Lerp(pullStartHeight, pullDestinationHeight, stateTimer / pullDuration));

                        // Ensure the projectile is still at the target
                        projectileInstance.transform.position = beamTarget;

                        // Interpolate the height offset from 0 to the offset curve, from start to finish of pull state
                        float horizontalOffsetInterp = -Mathf.Clamp01(stateTimer / pullDuration);
						player.movement.additionalHorizontalOffset = horizontalOffsetInterp * offsetCurveScaleFinal;
					}
				}
            break;

            case State.Swing :
                {
					if (stateTimer >= swingDuration)
					{
						// Move into the falling state

						// Record the fall information
						// Shoot into the air as a parabola
						// Drop from point to point target to target
						// Initialise fall lane vars
						float fallTargetZ = 5.0f;
						// Without a destination volume, the fall aims at a fixed z of 5.
						if (target.destinationVolume != null)
						{
							fallTargetZ = target.destinationVolume.transform.position.z;
						}
						// The parabola runs in a local frame where x is the sideways offset, y is
						// the height, and z starts at 0.
						fallLaunchPosition = new Vector3(player.movement.additionalHorizontalOffset, player.movement.position.y, 0.0f);
						fallLaunchTarget = new Vector3(0, 0, fallTargetZ);
						float fallLaunchTime = 0.0f;
						BossHelpers.InitialiseParabola(fallLaunchPosition, fallLaunchTarget, ref fallLaunchDirectionXZ, ref fallLaunchSpeed, ref fallLaunchTime, fallLaunchAngle, fallGravity);

						// Transition into fall state
						state = State.Fall;
						stateTimer = 0.0f;

						// Camera zoom
                        followCamera.InterpolateToProfile(CameraProfileType.GrappleFall);

                        ropeInstance.SetActive(false);
					}
					else
					{
						// .. interpolate movement through the x/z plane
						float angle = Mathf.Lerp(swingStartAngle, swingDestAngle, stateTimer / swingDuration);

						// Using the 'angle' for our vertical position, we can get the x position
						float upPosition = swingBeamLength * Mathf.Sin(angle);
						player.movement.OverrideHeight(beamTarget.y - upPosition);

						// Ensure the projectile is still at the target
						projectileInstance.transform.position = beamTarget;

						// Interpolate the height offset from 0 to, back to 0 analytically over the swing state ( - 1.0f to move roughly in middle)
						float horizontalOffsetInterp = 2.0f * offsetCurve.Evaluate(Mathf.Clamp01(stateTimer / swingDuration)) - 1.0f;
						player.movement.additionalHorizontalOffset = horizontalOffsetInterp * offsetCurveScaleFinal;
					}
				}
            break;

			case State.Fall :
				{
					// The timer has already been advanced at the top of Update, so the fall moves
					// at twice the frame time.
					stateTimer += Track.deltaTime;
					
					Vector3 fallPosition = BossHelpers.SolveParabola(fallLaunchPosition, fallLaunchDirectionXZ, fallLaunchSpeed, fallLaunchAngle, fallGravity, stateTimer);
					// Landing is tested against the plane y = 0, not against the track surface.
					if (fallPosition.y <= 0.0f)
					{
						// Landed on the ground. Finished power up
						player.movement.additionalHorizontalOffset = 0.0f;
						player.character.animator.Play("Run", 0, 0.0f);
						End();
					}
					else
					{
						player.movement.OverrideHeight(fallPosition.y);
						player.movement.additionalHorizontalOffset = fallPosition.x;
					}
				}
				break;
        }

        // This runs every frame, even on the frame End was called, and in Fall the rope is already
        // hidden.
        UpdateRopeMesh(beamSource, beamTarget);
    }

    //--------------------------------------------------------------------

    // Holy hell Unity. This fucking system is so awkward I just wanted to know what the fucking vertices are in my local shape space
    // not relative to the entire world or aligning with my world's origin, but because you can't fucking set a mesh transform..
    // ...I'm going to make it this.Vertices[0] = src + ..., this.Vertices[1] = src + ... 
    // Dear Unity: Are you fucking kidding me?

    public void GenerateRopeMesh()
    {
        // Create a mesh to receive the rope material
        ropeMesh = new Mesh();
        ropeInstance = new GameObject();
        ropeInstance.name = "grapple_rope";
        ropeInstance.AddComponent<MeshFilter>().mesh = ropeMesh;
        ropeInstance.SetActive(false); // Initialise to inactive
        ropeMeshRenderer = ropeInstance.AddComponent<MeshRenderer>();
        ropeMeshRenderer.sharedMaterial = new Material(ropeMaterial);

        // 8 vertex 3d shape
        ropeVertices = new Vector3[8];
        ropeUVs = new Vector2[8];
        ropeColours = new Color[8];

        // Triangle indices
        int[] triangles =
        {
            0, 1, 4,  1, 5, 4,
            1, 2, 5,  2, 6, 5,
            2, 3, 6,  3, 7, 6,
            3, 0, 7,  0, 4, 7
        };

        ropeMesh.vertices = ropeVertices;
        ropeMesh.triangles = triangles;
    }

    //--------------------------------------------------------------------

    // There, much better. ^^
    public void UpdateRopeMesh(Vector3 src, Vector3 dest)
    {
        // World up
        Vector3 dir = Vector3.Normalize(dest - src);
        // This breaks down when the rope is vertical, because crossing with up then gives a zero
        // vector.
        Vector3 up = Vector3.Normalize(Vector3.Cross(Vector3.up, dir));
        Vector3 right = Vector3.Normalize(Vector3.Cross(dir, up));

        ropeVertices[0] = src + ropeRadius * right;
        ropeVertices[1] = src + ropeRadius * up;
        ropeVertices[2] = src - ropeRadius * right;
        ropeVertices[3] = src - ropeRadius * up;
        ropeVertices[4] = dest + ropeRadius * right;
        ropeVertices[5] = dest + ropeRadius * up;
        ropeVertices[6] = dest - ropeRadius * right;
        ropeVertices[7] = dest - ropeRadius * up;

        // Update UVs
        float length = Vector3.Magnitude(dest - src);
        // The V coordinate repeats once every ropeTextureScale units, so a scale of 0 divides by
        // zero.
        float scaledLength = length / ropeTextureScale;

        ropeUVs[0].Set(0f, scaledLength);
        ropeUVs[1].Set(0.25f, scaledLength);
        ropeUVs[2].Set(0.5f, scaledLength);
        ropeUVs[3].Set(0.75f, scaledLength);

        ropeUVs[4].Set(0f, 0f);
        ropeUVs[5].Set(0.25f, 0f);
        ropeUVs[6].Set(0.5f, 0f);
        ropeUVs[7].Set(0.75f, 0f);

        // Update colours
        for (int i = 0; i < ropeColours.Length; ++i)
        {
            ropeColours[i] = ropeVertexColour;
        }

        // Update the mesh
        ropeMesh.vertices = ropeVertices;
        ropeMesh.uv = ropeUVs;
        ropeMesh.colors = ropeColours;
        ropeMesh.RecalculateBounds();
    }

    //--------------------------------------------------------------------

	public void OnDrawGizmos()
	{
		if (isActive)
		{
			switch (state)
			{
				case State.Launch :
					{
						Gizmos.color = Color.red;
						Gizmos.DrawLine(weaponInstance.transform.position, beamEndPosition);
					}
				break;

				case State.Pull :
					{
						Gizmos.color = Color.green;
						Gizmos.DrawLine(weaponInstance.transform.position, target.AttachmentPointWorldSpace(player.lane));
					}
					break;

				case State.Swing :
					{
						Gizmos.color = Color.blue;
						Gizmos.DrawLine(weaponInstance.transform.position, target.AttachmentPointWorldSpace(player.lane));
					}
					break;
			}
		}
	}

	//--------------------------------------------------------------------
}
