/*
 * Reads a CSV text asset once in Awake and turns each usable row into a difficulty entry holding
 * an area, folder name, chunk spawn count, random-order flag, player speed and the chunk
 * components loaded from Resources under "TrackChunks/" plus the folder. Entries keep file order,
 * so a row's position is its difficulty index, and GetData looks entries up by that index.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ChunkLists_New : MonoBehaviour
{
    public TextAsset databaseCSV;

    // the root resources folder
    public string resourceFolder;

    /// <summary>
    /// Filled in Awake, so GetData and Track read it only after this component has awoken.
    /// </summary>
    public List<TrackDifficultyData_New> parsedData
    {
        get;
        private set;
    }

    void Awake()
    {
        // grab names for track areas
        string[] areaNames = Enum.GetNames(typeof(TrackArea));

        parsedData = new List<TrackDifficultyData_New>();

        // read the whole file
        string[] lines = databaseCSV.text.Split('\n');

        foreach (string line in lines)
        {
            // remove any whitespace at the start and end
            string trimmedLine = line.Trim();

            // don't process if empty string, or have a comment '#'
            if (string.IsNullOrEmpty(trimmedLine) || trimmedLine[0] == '#')
            {
                continue;
            }

            string[] rowData = trimmedLine.Split(',');

            // clean all the strings
            for (int i = 0; i < rowData.Length; i++)
            {
                rowData[i] = rowData[i].Trim();
            }

            // A row needs at least five columns and a non-empty first cell; int.Parse and
            // float.Parse throw on a malformed count or speed rather than skipping the row.
            if (rowData.Length >= 5 && !string.IsNullOrEmpty(rowData[0]))
            {
                var data = new TrackDifficultyData_New();
                data.area = ParseArea(rowData[0], areaNames);
                data.folderName = rowData[1];
                data.chunkSpawnCount = int.Parse(rowData[2]);
                // Only the exact lowercase text "true" sets the flag, so "True" or "1" reads as
                // false.
                data.chooseChunksRandomly = rowData[3].Equals("true");
                data.playerSpeed = float.Parse(rowData[4]);

                // load all the chunks inside the folder
                GameObject[] chunkObjects = Resources.LoadAll<GameObject>("TrackChunks/" + rowData[1]);
                foreach (GameObject chunkObject in chunkObjects)
                {
                    data.chunks.Add(chunkObject.GetComponent<TrackChunk_New>());
                }

                parsedData.Add(data);
            }
        }
    }

    /// <summary>
    /// Returns the position of the name in the enum's declared names, cast to TrackArea, and falls
    /// back to Batcave when no name matches exactly.
    /// </summary>
    TrackArea ParseArea(string name, string[] areaNames)
    {
        for (int i = 0; i < areaNames.Length; i++)
        {
            if (areaNames[i] == name)
            {
                return (TrackArea)i;
            }
        }
        return TrackArea.Batcave;
    }

    public TrackDifficultyData_New GetData(int difficultyIndex)
    {
        // An index at or past the number of entries logs and returns null, which is how Track ends
        // up with a null difficulty after the last row.
        if (difficultyIndex < parsedData.Count)
        {
            return parsedData[difficultyIndex];
        }

        Debug.Log("Could not retrieve data for difficulty: " + difficultyIndex);
        return null;
    }
}
