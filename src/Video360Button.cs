using System;
using UnityEngine;

/// <summary>
/// Player for 360 videos, a stand-in for the 360 video player: the video itself is not rendered;
/// playback time runs for playbackDuration seconds and drives the subtitles.
/// </summary>
public class Video360Button : MonoBehaviour
{
    public float playbackDuration = 10.0f;

    private Action<bool> onComplete;
    private float playbackTime;
    private bool isPlaying;

    public void Launch(string url, Action<bool> onComplete)
    {
        this.onComplete = onComplete;
        playbackTime = 0.0f;
        isPlaying = true;

        Debug.Log("play 360 movie: " + url);
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!isPlaying)
        {
            return;
        }

        playbackTime += Time.deltaTime;
        Subtitles.SetMoviePlaybackTime(playbackTime);
        if (playbackTime >= playbackDuration)
        {
            Finish(true);
        }
    }

    /// <summary>
    /// The close button stops the video before its end, which does not count as watched.
    /// </summary>
    public void Close()
    {
        if (isPlaying)
        {
            Finish(false);
        }
    }

    private void Finish(bool finished)
    {
        isPlaying = false;
        gameObject.SetActive(false);
        onComplete(finished);
    }
}
