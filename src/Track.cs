/*
 * Keeps a fixed-length chain of track pieces in front of the player, each an instantiated chunk
 * plus its kit, with kits linked through previousKit and nextKit and each chunk placed on the
 * previous kit's end transform. Chunks come from the current ChunkLists_New difficulty entry, and
 * the difficulty advances after its chunkSpawnCount picks. Each Update, once the player is far
 * enough into a kit past the front one, the front piece is destroyed, a new one appended, the
 * chain re-laid from the origin and the player shifted by the same amount. The root transform is
 * then moved so the track slides under the player. Initialise, InitialiseEnvironmentOrder and
 * CreateTrack must run before Update has work to do, since it waits for a player.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chunk instance, its kit, and the lane whose end transform the next piece attaches to.
/// </summary>
public class TrackPiece
{
    public TrackChunk_New chunk;
    public TrackKit kit;
    public TrackLane childConnectionLane;
}

public class Track : MonoBehaviour
{
    public bool debugDisplay;

    // scales down the time delta applied to the entire track
    public static float timeScale = 1.0f;
    /// <summary>
    /// Multiplies with timeScale in deltaTime, so 0.5 and 0.8 give 0.4 of the frame time.
    /// </summary>
    public static float timeScale2 = 1.0f;

    /// <summary>
    /// How far the player must be into a kit other than the front one before the front piece is
    /// recycled.
    /// </summary>
    public float streamOutDistance = 5.0f;
    public float laneWidth = 3.6f;

    /// <summary>
    /// Number of pieces CreateTrack builds and Update keeps alive by replacing one for each
    /// removed.
    /// </summary>
    public int totalChunkCount = 5;

    private int chunksLoadedForCurrentDifficulty;
    private int chunksLoadedTotal;

    public ChunkLists_New db
    {
        get;
        private set;
    }

    public Vector3 startPosition
    {
        get
        {
            return firstKit.transform.position;
        }
    }

    public TrackKit firstKit
    {
        get
        {
            // Needs at least one piece in the list.
            return trackPieces[0].kit;
        }
    }

    // not referring to the local time scale of this track
    // same interface as Time.deltaTime
    public static float deltaTime
    {
        get
        {
            return Time.deltaTime * timeScale * timeScale2;
        }
    }

    TrackArea[] defaultTrackOrdering;
    /// <summary>
    /// Eight areas filled by InitialiseEnvironmentOrder and read at currentTrackIndex when each
    /// chunk is initialised.
    /// </summary>
    TrackArea[] currentTrackOrdering; // current areas that the track can chooses from

    int currentTrackIndex;
    /// <summary>
    /// Starts at -1 so the first sequential pick is (-1 + 1) % count = 0, and a random pick may
    /// choose any index.
    /// </summary>
    int lastChunkLoaded = -1;

    public List<TrackPiece> trackPieces
    {
        get;
        private set;
    }

    public TrackDifficultyData_New currentDifficulty
    {
        get;
        private set;
    }

    public int currentDifficultyIndex
    {
        get;
        private set;
    }

    public Player player
    {
        get;
        private set;
    }

    public LinkedList<TrackInteractionPoint> interactionPoints
    {
        get;
        private set;
    }

    public bool debugDontSpawnObstacles;

    void Awake()
    {
        trackPieces = new List<TrackPiece>();
        defaultTrackOrdering = new TrackArea[]{TrackArea.Batcave, 
                                               TrackArea.Gotham, 
                                               TrackArea.Rooftops, 
                                               TrackArea.Arkham,
                                               TrackArea.Batcave,
                                               TrackArea.Gotham,
                                               TrackArea.Rooftops,
                                               TrackArea.Arkham
                                                };
        // Sized to match the default so either filling path writes all eight slots.
        currentTrackOrdering = new TrackArea[defaultTrackOrdering.Length];
    }

    public void Initialise(Player player, int initialDifficultyIndex)
    {
        this.player = player;

        // The chunk database must sit on the same GameObject as this track.
        db = GetComponent<ChunkLists_New>();
        currentDifficulty = db.GetData(initialDifficultyIndex);

        currentDifficultyIndex = initialDifficultyIndex;
        chunksLoadedForCurrentDifficulty = 0;

        interactionPoints = new LinkedList<TrackInteractionPoint>();

        // force cave to spawn first
        EnvironmentDatabase.Trigger(EnvironmentDatabase.Type.Batcave, true);
    }

    public void InitialiseEnvironmentOrder()
    {
        // update chunk ordering if tutorial has been completed
        if (PlayerSaveData.HasTutorialBeenDisplayed())
        {
            // define how to randomly sort a 8 length array for 1 time configurations
            TrackArea[] options = new TrackArea[] {TrackArea.Batcave,  TrackArea.Gotham,  TrackArea.Rooftops,  TrackArea.Arkham,
                                                   TrackArea.Batcave,  TrackArea.Arkham,  TrackArea.Rooftops,  TrackArea.Gotham,
                                                   TrackArea.Gotham,   TrackArea.Arkham,  TrackArea.Rooftops,  TrackArea.Batcave,
                                                   TrackArea.Arkham,   TrackArea.Gotham,  TrackArea.Rooftops,  TrackArea.Batcave,
                                                   TrackArea.Arkham,   TrackArea.Batcave, TrackArea.Rooftops,  TrackArea.Gotham,
                                                   TrackArea.Gotham,   TrackArea.Batcave, TrackArea.Rooftops,  TrackArea.Arkham};

            // choose two starting configurations
            int start1 = 4 * Random.Range(0, 6);
            // Both picks are Random.Range(0, 6) times four, giving row starts 0, 4, 8, 12, 16 or
            // 20.
            int start2;
            while (true) {
                // Rerolls until the second row does not open with the area the first row ends on;
                // with start1 = 0 (ending Arkham), start2 = 12 or 16 (opening Arkham) are
                // rejected, and every row has some other row that passes.
                start2 = 4 * Random.Range(0, 6);

                // make sure the areas don't chain into the same
                if (options[start2] != options[start1 + 3]) {
                    break;
                }
            }

            // combine the start configuration 
            int index1 = 0;
            int index2 = 4;
            // Slots 0 to 3 take the first row and slots 4 to 7 the second, giving eight areas with
            // no repeat at the seam.
            while (index1 < 4) {
                currentTrackOrdering[index1] = options[start1 + index1];
                currentTrackOrdering[index2] = options[start2 + index1];

                index1 += 1;
                index2 += 1;
            }
        }
        else // otherwise, default ordering for tutorial
        {
            for (int i = 0; i < defaultTrackOrdering.Length; i++)
            {
                currentTrackOrdering[i] = defaultTrackOrdering[i];
            }
        }

        currentTrackIndex = 0;
    }

    public void IncreaseDifficulty(bool force = false)
    {
        // don't do a thing if on max difficulty
        if (!force && currentDifficulty.chunkSpawnCount == -1)
        {
            // A chunkSpawnCount of -1 marks the last difficulty, so only a forced call moves past
            // it.
            return;
        }

        ++currentDifficultyIndex;
        // Past the last entry GetData returns null, after which ChooseNextChunk yields no chunk.
        currentDifficulty = db.GetData(currentDifficultyIndex);
        chunksLoadedForCurrentDifficulty = 0;
    }

    public void IncrementAreaIndex()
    {
        ++currentTrackIndex;
    }

    public TrackArea CurrentArea()
    {
        return currentTrackOrdering[currentTrackIndex];
    }

    public float CurrentDifficultySpeed()
    {
        return currentDifficulty.playerSpeed;
    }

    public float GetBaseDifficultySpeed()
    {
        // The base speed is always that of the first CSV row, whatever the current difficulty.
        return db.parsedData[0].playerSpeed;
    }

    private void Update()
    {
        if (player != null)
        {
            // advance kits if player has exceeded the length of the current kit
            if (player.kitDistance >= player.currentKit.GetLength(player.lane))
            {
                // Moves the player onto the next kit once their distance reaches the length of
                // their lane on the current kit.
                player.movement.AdvanceKits();
            }

            // check if the player has progressed far enough to destroy the first chunk
            if (player.currentKit != trackPieces[0].kit && player.kitDistance >= streamOutDistance)
            {
                // The next kit's back link is cleared before the front piece goes, and
                // OnDestruction returns the kit to its pool before the chunk object is destroyed.
                trackPieces[0].kit.nextKit.previousKit = null;
                trackPieces[0].chunk.OnDestruction();
                Destroy(trackPieces[0].chunk.gameObject);
                trackPieces.RemoveAt(0);

                // The new piece is linked both ways to the current last kit so the chain stays
                // continuous.
                var newTrackPiece = CreateTrackPiece();
                newTrackPiece.kit.previousKit = trackPieces[trackPieces.Count - 1].kit;
                newTrackPiece.kit.previousKit.nextKit = newTrackPiece.kit;

                trackPieces.Add(newTrackPiece);
                // Re-lays the chain with the new front chunk at the origin and shifts the player
                // by the old front position.
                ResetChunkPositions();
            }

            // Runs every frame with a player, after any streaming, so the root follows the
            // player's current spline point.
            UpdateTrackTransform();
        }
    }

    TrackChunk_New ChooseNextChunk()
    {
        if (currentDifficulty == null || currentDifficulty.chunks == null)
        {
            return null;
        }

        // force first two chunks to be cruise control
        if (currentDifficultyIndex == 1)
        {
            // force front spawn to be cruise control if powerup is active
            int index;
            // While the difficulty index is 1 the pick is fixed: chunk 0 with the headstart
            // active, otherwise chunk 1, and each still counts toward that difficulty's spawn
            // count.
            if (PlayerSaveData.IsHeadstartActive())
            {
                index = 0;
            }
            else
            {
                index = 1;
            }

            return OnNextChunkChosen(index);
        }

        if (currentDifficulty.chooseChunksRandomly)
        {
            // Random picks never repeat the last index when there are two or more chunks; with one
            // chunk RandomDifferentNumber returns 0.
            return OnNextChunkChosen(RandomDifferentNumber(currentDifficulty.chunks.Count, lastChunkLoaded));
        }
        else
        {
            // Round robin: with three chunks and last index 2 the next is (2 + 1) % 3 = 0.
            return OnNextChunkChosen((lastChunkLoaded + 1) % currentDifficulty.chunks.Count);
        }
    }

    /// <summary>
    /// Returns the prefab component from the difficulty list, not an instance, after tagging it
    /// with the current difficulty and counting the pick.
    /// </summary>
    TrackChunk_New OnNextChunkChosen(int newChunkIndex)
    {
        // increment the counters
        var chunk = currentDifficulty.chunks[newChunkIndex];

        if (chunk == null)
        {
            return null;
        }

        chunk.difficulty = currentDifficulty;
        chunksLoadedForCurrentDifficulty += 1;
        chunksLoadedTotal += 1;

        // With a spawn count of 3 the third pick advances difficulty; with -1 the check always
        // passes but IncreaseDifficulty returns early.
        if (chunksLoadedForCurrentDifficulty >= currentDifficulty.chunkSpawnCount)
        {
            // go to next difficulty
            IncreaseDifficulty();
        }

        // Recorded after any difficulty change, so the next pick compares against an index from
        // the list it came from.
        lastChunkLoaded = newChunkIndex;

        return chunk;
    }

    public void CreateTrack(bool isGameLaunch)
    {
        // Any existing pieces are destroyed and their kits pooled before the new chain is built.
        DestroyTrack();

        // randomly choose chunk kits
        for (int i = 0; i < totalChunkCount; ++i)
        {
            trackPieces.Add(CreateTrackPiece());
        }

        // Links each kit to its neighbours; the first kit has no previous and the last no next
        // until Update appends.
        for (int i = 1; i < totalChunkCount; ++i)
        {
            trackPieces[i].kit.previousKit = trackPieces[i - 1].kit;
            trackPieces[i - 1].kit.nextKit = trackPieces[i].kit;
        }

        // The player is reset before ResetChunkPositions, which calls back into the player with a
        // world shift.
        player.movement.Reset(this, isGameLaunch);
        ResetChunkPositions();

        UpdateTrackTransform();
    }

    TrackPiece CreateTrackPiece()
    {
        TrackPiece trackPiece = new TrackPiece();

        // choose a new chunk so we have a working kit right away
        var chunk = ChooseNextChunk();

        if (chunk == null)
        {
            return null;
        }

        // The chunk is parented with its local transform kept; its real place is set later by
        // ResetChunkPositions.
        trackPiece.chunk = Instantiate(chunk, transform, true);
        trackPiece.chunk.transform.SetParent(transform, false);
        trackPiece.chunk.track = this;
        // The area at the current ordering slot decides which environment variant of kit and
        // objects the chunk uses.
        trackPiece.chunk.InitialiseForGame(currentTrackOrdering[currentTrackIndex]);

        trackPiece.kit = trackPiece.chunk.kitInstance;
        // A junction kit attaches the next piece to its left lane until UpdateTrackJunctions
        // switches it to the lane the player took.
        trackPiece.childConnectionLane = trackPiece.kit.isJunction ? TrackLane.Left : TrackLane.Middle;

        return trackPiece;
    }

    /// <summary>
    /// Linear search over the live pieces; returns null for a kit no longer in the chain.
    /// </summary>
    public TrackPiece GetTrackPiece(TrackKit kit)
    {
        foreach (var trackPiece in trackPieces)
        {
            if (trackPiece.kit == kit)
            {
                return trackPiece;
            }
        }

        return null;
    }

    void DestroyTrack()
    {
        // cleanup existing kits
        if (trackPieces != null)
        {
            for (int i = 0; i < trackPieces.Count; ++i)
            {
                trackPieces[i].chunk.OnDestruction();
                Destroy(trackPieces[i].chunk.gameObject);
            }

            // Only a non-null list is cleared and replaced; the pieces themselves are not reused.
            trackPieces = new List<TrackPiece>();
        }
    }

    void ResetChunkPositions()
    {
        // The root is reset first so the chunk positions set below are world positions equal to
        // local ones.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        if (trackPieces == null || trackPieces.Count == 0)
        {
            return;
        }

        // offset for all chunks
        // current kit is always in the 0th position in list of chunks
        var offset = trackPieces[0].chunk.transform.position;
        trackPieces[0].chunk.transform.position = Vector3.zero;
        trackPieces[0].chunk.transform.rotation = Quaternion.identity;

        // Must run front to back, since each chunk sits on the end transform of the one just
        // placed.
        for (int i = 1; i < trackPieces.Count; ++i)
        {
            var lane = trackPieces[i - 1].childConnectionLane;
            var endTransform = trackPieces[i - 1].kit.GetEndTransform(lane);

            trackPieces[i].chunk.transform.position = endTransform.position;
            trackPieces[i].chunk.transform.rotation = endTransform.rotation;
        }

        player.OnWorldShift(-offset);
    }

    // update transform of the track based on player position
    // should be called after player is updated
    public void UpdateTrackTransform()
    {
        if (trackPieces == null || trackPieces.Count == 0)
        {
            return;
        }

        // The player's distance along their own lane is turned into a normalized parameter, then
        // the middle lane is sampled at that parameter, so lanes of different lengths map to the
        // same point.
        var playerSpline = player.currentKit.GetSpline(player.lane);
        float normalizedDistance = playerSpline.ConvertDistanceToNormalizedParameter(player.kitDistance);

        var splinePosition = player.currentKit.GetSplinePosition(normalizedDistance, SplineParamType.Normalized, TrackLane.Middle);
        var splineRotation = player.currentKit.GetSplineRotation(normalizedDistance, SplineParamType.Normalized, TrackLane.Middle);

        var axis = splineRotation * Vector3.right;
        // Lateral offset along the spline's right axis, scaled by the player's sideways position.
        var offset = axis * player.movement.position.x;

        transform.position = trackPieces[0].chunk.transform.position - (splinePosition - offset);
        // The track is turned to the spline's rotation plus half a turn about Y.
        transform.rotation = splineRotation * Quaternion.Euler(new Vector3(0, 180, 0));
    }

    void UpdateTrackJunctions()
    {
        // if player is on a junction and has reached it
        if (player.currentKit.isJunction && !player.currentKit.isJunctionResolved)
        {
            // Acts only when the unresolved junction is the front kit and the player has left the
            // middle lane.
            if (player.currentKit != trackPieces[0].kit)
            {
                return;
            }

            // wait for player to hit middle
            if (player.lane == TrackLane.Middle)
            {
                return;
            }

            var currentKit = player.currentKit;

            SplineNode playerNode;
            if (player.lane == TrackLane.Left)
            {
                playerNode = currentKit.leftJunctionNode;
            }
            else
            {
                playerNode = currentKit.rightJunctionNode;    
            }

            // The junction node on the player's chosen side, measured as distance along that lane.
            var playerNodeDistance = currentKit.GetSplineNodeDistance(player.lane, playerNode, SplineParamType.Distance);

            if (player.kitDistance >= playerNodeDistance)
            {
                // reached node, offset pathway
                trackPieces[0].childConnectionLane = player.lane;
                // Once the player passes the node, the front piece's next chunk is re-attached to
                // the player's lane and the chain re-laid.
                trackPieces[0].kit.isJunctionResolved = true;

                ResetChunkPositions();
                UpdateTrackTransform();
            }
        }
    }

    /// <summary>
    /// With range 2 returns the other index; with range above 2 rerolls until different; with range
    /// 0 or 1 returns 0.
    /// </summary>
    int RandomDifferentNumber(int range, int lastChosen)
    {
        int randomNumber = 0;
        if (range == 2)
        {
            // simple case, only two
            // only one option
            randomNumber = lastChosen == 0 ? 1 : 0;
        }
        else if (range > 2)
        {
            while (true)
            {
                // Range's int upper bound is exclusive, so every index up to range - 1 can be chosen.
                randomNumber = Random.Range(0, range);

                if (randomNumber != lastChosen)
                {
                    break;
                }
            }
        }

        return randomNumber;
    }

    public float CalculateGroundHeight(TrackKit kit, TrackLane lane, float distance)
    {
        // first get position of the ground to the left or right
        float height = kit.GetSplinePosition(distance, SplineParamType.Distance, lane).y;

        // now check all objects for any offsets contributed by
        // platform objects
        float groundAdjustment = 0.0f;
        foreach (var trackPiece in trackPieces)
        {
            if (trackPiece.kit != kit)
            {
                continue;
            }

            foreach (var trackObject in trackPiece.chunk.trackObjects)
            {
                if (trackObject == null)
                {
                    continue;
                }

                var platform = trackObject as OnTrackPlatform;
                if (platform != null)
                {
                    // take the highest offset change
                    groundAdjustment = Mathf.Max(groundAdjustment, platform.CalculateHeightOffset(lane, distance));
                }
            }

            // only check the first matching chunk
            break;
        }

        return height + groundAdjustment;
    }

    /// <summary>
    /// Chunks run toward negative z, so a chunk owns z in [end z, start z); with start 0 and end
    /// -40, z = -10 falls in it and z = 0 does not.
    /// </summary>
    public TrackChunk_New CalculateParentChunk(Vector3 worldPosition)
    {
        // the world position MUST lie between a start and end transform
        // for a valid parent chunk
        for (int i = 0; i < trackPieces.Count; ++i)
        {
            var chunk = trackPieces[i].chunk;
            var endTransform = chunk.kitInstance.GetEndTransform(TrackLane.Middle);

            if (worldPosition.z >= endTransform.transform.position.z
                && worldPosition.z < chunk.transform.position.z)
            {
                return chunk;
            }
        }

        // not found
        return null;
    }

    /// <summary>
    /// Both add and remove need Initialise to have created the list.
    /// </summary>
    public void AddInteractionPoint(TrackInteractionPoint interactionPoint)
    {
        interactionPoints.AddLast(interactionPoint);
    }

    public void RemoveInteractionPoint(TrackInteractionPoint interactionPoint)
    {
        interactionPoints.Remove(interactionPoint);
    }

    public void OnDrawGizmos()
    {
        if (interactionPoints != null)
        {
            // Each point draws only while it is active.
            foreach (var interactionPoint in interactionPoints)
            {
                interactionPoint.OnDrawGizmos();
            }
        }
    }
}
