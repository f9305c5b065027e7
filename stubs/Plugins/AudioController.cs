// Stand-in for the audio plug-in's AudioController: it plays no sound. It keeps what plays, the
// category volumes and the pause, and prints one line per call.
using System;
using System.Collections.Generic;

public static class AudioController
{
    /// <summary>Names playing: Play adds, Stop removes.</summary>
    public static HashSet<string> playing { get; } = new HashSet<string>();

    /// <summary>Volumes set by category.</summary>
    public static Dictionary<string, float> categoryVolumes { get; } = new Dictionary<string, float>();

    public static bool paused { get; private set; }

    public static void Play(string audioID)
    {
        playing.Add(audioID);
        Print("Play " + audioID);
    }

    public static void Stop(string audioID)
    {
        playing.Remove(audioID);
        Print("Stop " + audioID);
    }

    public static void SetCategoryVolume(string category, float volume)
    {
        categoryVolumes[category] = volume;
        Print("SetCategoryVolume " + category + " " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>Only recorded: the stand-in knows no category of a name.</summary>
    public static void StopCategory(string category, float fadeOut)
    {
        Print("StopCategory " + category);
    }

    public static void PauseAll(float fadeOut)
    {
        paused = true;
        Print("PauseAll");
    }

    public static void UnpauseAll(float fadeIn)
    {
        paused = false;
        Print("UnpauseAll");
    }

    /// <summary>Forgets what plays, the volumes and the pause.</summary>
    public static void Reset()
    {
        playing.Clear();
        categoryVolumes.Clear();
        paused = false;
    }

    static void Print(string line)
    {
        Console.WriteLine("audio: " + line);
    }
}
