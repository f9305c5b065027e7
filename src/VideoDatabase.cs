/*
 * Loads the video catalogue, either from a bundled text asset or by downloading a CSV. It parses
 * the rows into VideoData entries, picks a featured video and can download thumbnails.
 * isInitialised turns true right after parsing when thumbnails are off, otherwise once every
 * thumbnail coroutine has finished. Until then the static accessors return null, except
 * GetFeaturedVideo, which also accepts a local featured video whose thumbnail is ready. PlayVideo
 * plays one video at a time and tells the caller's callback whether this was a first successful
 * watch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VideoDatabase : MonoBehaviour {
	private static VideoDatabase instance;

	public TextAsset localDatabase;
	public bool loadLocalDatabase;
	public string databaseURL = "http://content.example/mobilegame/update1/VideoDatabase.csv";
	public bool loadThumbnails = true;
	private int thumbnailsRemaining;

	/// <summary>
	/// Kept in the order produced by ParseData, with the featured video first.
	/// </summary>
	public List<VideoData> videoData { get; private set; }
	public VideoData featured { get; private set; }
	
	public bool isInitialised { get; private set; }

	/// <summary>
	/// firstWatch is true only when playback succeeded and the video had not been recorded as
	/// watched before.
	/// </summary>
	public delegate void OnVideoPlaybackComplete(bool firstWatch);

	// VIDEO PLAYBACK
	private VideoData currentVideoPlayback;
	/// <summary>
	/// Set together with currentVideoPlayback by PlayVideo; a non-null currentVideoPlayback blocks
	/// new playback.
	/// </summary>
	private OnVideoPlaybackComplete videoPlaybackComplete;
	
	[Header("360")]
	public Video360Button video360Button;

	void Awake() {
		instance = this;
		isInitialised = false;

		videoData = new List<VideoData>();

		if (loadLocalDatabase) {
			ParseData(localDatabase.text);
		} else {
			StartCoroutine(LoadDatabase());
		}
	}

	void OnDestroy() {
		instance = null;
	}

	public static bool IsInitialised() {
		if (instance != null) {
			return instance.isInitialised;
		} else {
			return false;
		}
	}

	public static List<VideoData> GetVideoList() {
		if (instance != null && instance.isInitialised) {
			return instance.videoData;
		} else {
			return null;
		}
	}

	public static VideoData GetFeaturedVideo() {
		if (instance != null && instance.featured != null) {
			if (instance.isInitialised || (instance.featured.isLocal && instance.featured.thumbSprite != null)) {
				return instance.featured;
			}
		}
		return null;
	}

	public static VideoData GetVideoForToySkuNumber(string skuNumber) {
		if (instance != null && instance.isInitialised) {
			foreach (VideoData data in instance.videoData) {
				if (data.toySkuNumber == skuNumber) {
					return data;
				}
			}
		}
		return null;
	}

	private IEnumerator LoadDatabase() {
		// A random query value makes every request URL different, so a cached copy is not reused.
		WWW www = new WWW(databaseURL + "?t=" + Random.value);
		yield return www;

		// On a download error nothing is parsed, so isInitialised stays false.
		if (string.IsNullOrEmpty(www.error)) {
			ParseData(www.text);
		}
		www.Dispose();
	}

	private void ParseData(string sourceData) {
		// Each kept line is either a video row of at least nine comma-separated fields or a dash
		// directive. The fields are guid, sku, header, description, reward, new flag, 360 flag,
		// video URL and thumbnail URL. A directive modifies the most recent video row.
		string[] lines = sourceData.Split(new char[] { '\n' });

		foreach (string line in lines) {
			string[] tokens = line.Trim().Split(new char[] { ',' });
			for (int i = 0; i < tokens.Length; i++) tokens[i] = tokens[i].Trim();

			// Blank lines and lines whose first field starts with # are skipped.
			if (tokens.Length == 0 || string.IsNullOrEmpty(tokens[0]) || tokens[0][0] == '#') continue;

			// Directive rows apply to the last added video, so they must follow that row in the
			// file.
			if (tokens[0] == "-override-lang") {
				VideoData lastData = videoData[videoData.Count - 1];
				// Unrecognised language codes are dropped without error.
				LocManager.Languages language = LocManager.ParseRegionCode(tokens[1]);
				if (language != LocManager.Languages.Unknown) {
					lastData.languageOverrides.Add(language, tokens[2]);
				}
			} else if (tokens[0] == "-override-region") {
				VideoData lastData = videoData[videoData.Count - 1];
				// Region keys are stored in lower case.
				lastData.regionOverrides.Add(tokens[1].ToLower(), tokens[2]);
			} else if (tokens[0] == "-hidden-region") {
				VideoData lastData = videoData[videoData.Count - 1];
				lastData.hiddenRegions.Add(tokens[1].ToLower());
			} else if (tokens[0] == "-single-region") {
				VideoData lastData = videoData[videoData.Count - 1];
				lastData.singleRegion = tokens[1].ToLower();
			} else if (tokens.Length >= 9) {
				VideoData newVideoData = new VideoData();
				newVideoData.guid = tokens[0];
				// The sku is normalised through int parsing, so an empty field becomes "0" and
				// "007" becomes "7".
				newVideoData.toySkuNumber = (!string.IsNullOrEmpty(tokens[1]) ? int.Parse(tokens[1]) : 0).ToString();
				newVideoData.header = tokens[2];
				newVideoData.description = tokens[3];
				newVideoData.reward = int.Parse(tokens[4]);
				newVideoData.isNew = tokens[5] == "1";
				newVideoData.is360 = tokens[6] == "1";
				newVideoData.videoURL = tokens[7];
				newVideoData.thumbURL = tokens[8];
				// Any URL that does not contain http is treated as local.
				newVideoData.isLocal = !newVideoData.videoURL.Contains("http");
				
				videoData.Add(newVideoData);
			}
		}
		
		// The featured video is the first row, in file order, that is visible in the current
		// region; it stays null if none is.
		featured = null;
		for (int i = 0; i < videoData.Count; ++i) {
			if (videoData[i].IsVisibleInCurrentRegion()) {
				featured = videoData[i];
				break;
			}
		}

		// Sort order: the featured video first, then sku "0" videos by header, then the rest by
		// numeric sku. For example, skus 0 ("B"), 12, 0 ("A") and 3 sort to A, B, 3, 12 after the
		// featured one.
		videoData.Sort((VideoData video0, VideoData video1) => {
			if (video0 == video1) { return 0; }
			if (video0 == featured) { return -1; }
			if (video1 == featured) { return 1; }
			bool video0IsSkuNumber0 = video0.toySkuNumber == "0";
			bool video1IsSkuNumber0 = video1.toySkuNumber == "0";
			if (video0IsSkuNumber0 && video1IsSkuNumber0) { return video0.header.CompareTo(video1.header); }
			if (!video0IsSkuNumber0 && !video1IsSkuNumber0) { return int.Parse(video0.toySkuNumber).CompareTo(int.Parse(video1.toySkuNumber)); }
			if (video0IsSkuNumber0 && !video1IsSkuNumber0) { return -1; }
			return 1;
		});
		
		if (loadThumbnails && videoData.Count > 0) {
			// The counter is set before any coroutine starts, so only the last one to finish sees
			// zero.
			thumbnailsRemaining = videoData.Count;
			for (int i = 0; i < videoData.Count; ++i) {
				StartCoroutine(LoadThumbnail(videoData[i]));
			}
		} else {
			isInitialised = true;

			Debug.Log("[VideoDatabase] loaded: " + videoData.Count);
		}
	}

	private IEnumerator LoadThumbnail(VideoData videoData) {
		WWW www = null;
		if (videoData.isLocal) {
			www = new WWW(videoData.thumbURL + "?t=" + Random.value);
			yield return www;
		} else {
			www = new WWW(videoData.thumbURL + "?t=" + Random.value);
			yield return www;
		}

		Texture2D wwwTexture = www.texture;
		if (wwwTexture != null) {
			var texture = new Texture2D(wwwTexture.width, wwwTexture.height, TextureFormat.RGB24, false);
			Destroy(wwwTexture);
			www.LoadImageIntoTexture(texture);

			videoData.thumbSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
		}
		www.Dispose();
		www = null;

		// A failed thumbnail still counts down, so initialisation completes even without every
		// image.
		thumbnailsRemaining--;
		isInitialised = thumbnailsRemaining == 0;
	}

	public static void PlayVideo(VideoData videoData, OnVideoPlaybackComplete cb) {
		// A request made while another video plays is ignored, and its callback is never called.
		if (instance.currentVideoPlayback != null) return;

		// Remote videos need connectivity; local ones can play offline.
		if (!videoData.isLocal && Application.internetReachability == NetworkReachability.NotReachable) {
            LegoBatmanUI.ShowPopupNeedInternet();
			return;
		}

		instance.currentVideoPlayback = videoData;
		instance.videoPlaybackComplete = cb;
		
		FullScreenFadeOut.ShowLoading (null);

		instance.StartCoroutine(instance.StartVideoPlayback());
	}
	
	private IEnumerator StartVideoPlayback() {
		// Waits briefly after the loading overlay is shown before playback starts.
		yield return new WaitForSeconds (0.2f);

		if (currentVideoPlayback.is360) {
			video360Button.Launch(currentVideoPlayback.VideoURL(), OnVideoComplete);
			Subtitles.Play(currentVideoPlayback.guid);
		} else {
			// The full-screen movie call is followed by a completion report at the end of the
			// frame, always with success set to true.
			Handheld.PlayFullScreenMovie(instance.currentVideoPlayback.VideoURL(), Color.black, FullScreenMovieControlMode.Full);
			instance.StartCoroutine(instance.HackVideoComplete());
		}
	}

	private IEnumerator HackVideoComplete() {
		yield return new WaitForEndOfFrame();

		OnVideoComplete(true);
	}
	
	/// <summary>
	/// Clears currentVideoPlayback before invoking the callback, so the callback can start another
	/// video.
	/// </summary>
	private void OnVideoComplete(bool success) {
		bool firstWatch = false;

		if (success && !PlayerSaveData.HasWatchedVideo(currentVideoPlayback)) {
			PlayerSaveData.VideoWatched(currentVideoPlayback);
			firstWatch = true;
		}
		
		FullScreenFadeOut.Hide(null);
		Subtitles.Stop();

		instance.currentVideoPlayback = null;

		instance.videoPlaybackComplete(firstWatch);
	}

	public static bool IsPlayingVideo() {
		return instance.currentVideoPlayback != null;
	}
}
