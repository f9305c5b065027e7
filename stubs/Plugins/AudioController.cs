// Stand-in for the audio plug-in's AudioController: it plays no sound, and prints one line per
// call.
using System;

public static class AudioController
{
    public static void Play(string audioID)
    {
        Print("Play " + audioID);
    }

    public static void Stop(string audioID)
    {
        Print("Stop " + audioID);
    }

    public static void SetCategoryVolume(string category, float volume)
    {
        Print("SetCategoryVolume " + category + " " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// fadeOut is ignored here, whereas the plug-in fades the category out over that time.
    /// </summary>
    public static void StopCategory(string category, float fadeOut)
    {
        Print("StopCategory " + category);
    }

    public static void PauseAll(float fadeOut)
    {
        Print("PauseAll");
    }

    public static void UnpauseAll(float fadeIn)
    {
        Print("UnpauseAll");
    }

    static void Print(string line)
    {
        Console.WriteLine("audio: " + line);
    }
}
