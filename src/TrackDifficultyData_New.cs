using System;
using System.Collections.Generic;

/// <summary>
/// One row of the track difficulty table: the area, the chunk folder and how chunks are chosen.
/// A chunkSpawnCount of -1 marks the last difficulty, which is never left.
/// </summary>
[Serializable]
public class TrackDifficultyData_New
{
    public TrackArea area;
    public string folderName;
    public int chunkSpawnCount;
    public bool chooseChunksRandomly;
    public float playerSpeed;
    public List<TrackChunk_New> chunks = new List<TrackChunk_New>();
}
