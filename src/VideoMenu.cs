using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Video list of the movie menu: one row per video that the current region may see.
/// </summary>
public class VideoMenu : MonoBehaviour
{
    public GameObject rowPrefab;
    public GameObject rowContainer;

    private MovieMenu movieMenu;
    private List<VideoData> videos = new List<VideoData>();

    void Update()
    {
        // On Android the Escape key is the hardware back button.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }

    /// <summary>
    /// The movie menu opens this only once the video database is ready, so the list is not null.
    /// </summary>
    public void Launch(MovieMenu movieMenu)
    {
        this.movieMenu = movieMenu;
        gameObject.SetActive(true);

        UnityUtil.DestroyAllChildren(rowContainer, false);
        videos.Clear();
        foreach (VideoData video in VideoDatabase.GetVideoList())
        {
            if (!video.IsVisibleInCurrentRegion())
            {
                continue;
            }

            videos.Add(video);
            GameObject row = Instantiate(rowPrefab);
            row.transform.SetParent(rowContainer.transform, false);
            row.GetComponentInChildren<Text>(true).text = video.Header();
        }
    }

    /// <summary>
    /// Index is the row's position in the list, starting at 0.
    /// </summary>
    public void PlayVideo(int index)
    {
        AudioController.Play("UI_Select");
        VideoDatabase.PlayVideo(videos[index], OnVideoPlaybackComplete);
    }

    /// <summary>
    /// The rows show nothing that a playback changes.
    /// </summary>
    private void OnVideoPlaybackComplete(bool firstWatch)
    {
    }

    public void Back()
    {
        AudioController.Play("UI_Back");
        FullScreenFadeOut.Show(BackFadeComplete);
    }

    /// <summary>
    /// The movie menu destroys this screen when it takes over.
    /// </summary>
    private void BackFadeComplete()
    {
        movieMenu.ReturnFromSubscreen();
        FullScreenFadeOut.Hide(null);
    }
}
