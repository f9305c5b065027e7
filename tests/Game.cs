using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program as the start builds it, with its own save file and seed, and what it prints.
/// </summary>
public class Game : IDisposable
{
    public readonly Host host;
    public readonly string saveFile;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Game(bool offline = false, string videoListUrl = null, string saveFile = null, int seed = 1)
    {
        this.saveFile = saveFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".save");
        Console.SetOut(output);
        host = new Host(this.saveFile, seed, offline, videoListUrl);
    }

    /// <summary>
    /// Runs a typed command, as the start reads it.
    /// </summary>
    public Game Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            host.Command(command);
        }
        return this;
    }

    /// <summary>
    /// Everything printed so far, and clears it.
    /// </summary>
    public string Printed()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    public string Shown(string name = null)
    {
        return string.Join("\n", host.Show(name));
    }

    /// <summary>
    /// The video list and its thumbnails are in a few frames after the start.
    /// </summary>
    public void WaitForVideoList()
    {
        Do("wait 0.1");
        Assert.True(VideoDatabase.IsInitialised());
    }

    public T Active<T>(int index = 0) where T : Component
    {
        return Host.ActiveComponents().OfType<T>().ElementAt(index);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
