/*
 * Shows timed subtitle lines for videos through one static instance. Awake parses each
 * SubtitlesData from its bundled text asset; when performServerLoad is set, it also starts a
 * download that re-parses the same entry from the server copy. Play selects an entry by video ID
 * and resets the cursor. The video player then calls SetMoviePlaybackTime with its time, which
 * shows at most one new row per call and blanks the text displayDuration seconds after the last
 * shown row. The current text and colour are kept for readers even when no Text component is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SubtitlesData
{
	public string videoID;
	public string sourceFileServer = "https://subtitles.example/LegoBatman/Subtitles.csv";
	public TextAsset sourceFile;
	[HideInInspector]
	public List<string[]> textData;
	[HideInInspector]
	public List<Color> textColour;
	[HideInInspector]
	public List<float> timeStamps;
}

public class Subtitles : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static methods dereference it, so they need a
	/// live instance.
	/// </summary>
	private static Subtitles instance;

	public List<SubtitlesData> subtitlesData;
	public float displayDuration = 5f;
	public Text displayText;

	private SubtitlesData current;
	/// <summary>
	/// Stamp of the last shown row; index is the next row waiting to be shown.
	/// </summary>
	private float lastTime;
	private int index;
	private string currentDisplayData;
	private Color currentDisplayColour;
	public bool performServerLoad = false;

	public void Awake()
	{
		instance = this;
		foreach (var data in subtitlesData)
		{
			Load(data);
		}
	}

	public void OnDestroy()
	{
		instance = null;
	}

	public static void SetMoviePlaybackTime(float time)
	{
		instance._SetMoviePlaybackTime(time);
	}

	private void _SetMoviePlaybackTime(float time)
	{
		if (current != null)
		{
			if (index < current.timeStamps.Count)
			{
				float t = current.timeStamps[index];
				// A row is shown once playback passes its stamp. With stamps 1.0 and 4.0, time 1.2
				// shows row 0 and moves index to 1, and row 1 waits until the time exceeds 4.0.
				if (lastTime <= t)
				{
					if (time > t)
					{
						// The current language's enum value picks the column from the row's
						// per-language array.
						SetCurrentDisplayData(current.textData[index][(int)LocManager.Instance.CurrentLanguage], current.textColour[index]);
						lastTime = t;
						++index;
					}
				}
			}
			// Clears the text displayDuration seconds after the last row's stamp: a stamp of 4.0
			// with 5 seconds clears at 9.0. This check runs on every call, even after the final
			// row.
			if (time >= (lastTime + displayDuration))
			{
				SetCurrentDisplayData(string.Empty, Color.white);
			}
		}
	}

	public static void Play(string videoID)
	{
		instance.current = null;
		foreach (var data in instance.subtitlesData)
		{
			// A later entry with the same ID replaces an earlier match; an unknown ID leaves
			// current null, so playback times are ignored.
			if (data.videoID == videoID)
			{
				instance.current = data;
			}
		}
		if (instance.current != null)
		{
			instance.SetCurrentDisplayData(string.Empty, Color.white);
			instance.lastTime = 0f;
			instance.index = 0;
		}
	}

	public static void Stop()
	{
		instance.current = null;
		instance.SetCurrentDisplayData(string.Empty, Color.white);
	}

	public static string CurrentDisplayData()
	{
		return instance.currentDisplayData;
	}

	public static Color CurrentDisplayColour()
	{
		return instance.currentDisplayColour;
	}

	private void Load(SubtitlesData data)
	{
		// The bundled copy is parsed first, so subtitles exist when the download is off or fails.
		Parse(data, data.sourceFile.text);
		if (performServerLoad &&!string.IsNullOrEmpty(data.sourceFileServer))
		{
			StartCoroutine(LoadFromServer(data));
		}
	}

	private IEnumerator LoadFromServer(SubtitlesData data)
	{
		var www = new WWW(data.sourceFileServer);
		// Waits for the request to finish; on success the parse replaces this entry's bundled
		// data.
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			Parse(data, www.text);
		}
		else
		{
			Debug.Log("[Subtitles] error parsing '" + data.sourceFileServer + "' -- " + www.error);
		}
	}

	private void Parse(SubtitlesData data, string sourceText)
	{
		// The first line is a header and is skipped. Rows are tab separated: the time, a column
		// not read here, a colour in hex, then one column per language.
		var lines = CSVUtil.Lines(sourceText);
		data.textData = new List<string[]>(lines.Length - 1);
		data.textColour = new List<Color>(lines.Length - 1);
		data.timeStamps = new List<float>(lines.Length - 1);
		int languageCount = System.Enum.GetNames(typeof(LocManager.Languages)).Length;
		char[] splitters = new char[] { ':', '.' };
		for (int lineIndex = 1; lineIndex < lines.Length; ++lineIndex)
		{
			var tokens = CSVUtil.Tokenise(lines[lineIndex], '\t');
			if (CSVUtil.SkipLine(tokens))
			{
				continue;
			}
			// A time such as 01:02.500 splits on ':' and '.' into 1 minute, 2 seconds and 500 ms,
			// giving 62.5 seconds; missing parts default to 0.
			string[] timeTokens = tokens[0].Split(splitters);
			int minutes = CSVUtil.ParseInt(timeTokens, 0, 0);
			int seconds = CSVUtil.ParseInt(timeTokens, 1, 0);
			int millis = CSVUtil.ParseInt(timeTokens, 2, 0);
			data.timeStamps.Add(((minutes * 60) + seconds) + (millis * 0.001f));
			// colour
			string colourHex = CSVUtil.ParseString(tokens, 2, "FFFFFFFF");
			// The colour is RRGGBBAA hex, defaulting to opaque white; FF000080 gives red with
			// alpha 128/255.
			uint colour = System.Convert.ToUInt32(colourHex, 16);
			data.textColour.Add(new Color(((colour & 0xff000000) >> 24) / 255f, ((colour & 0x00ff0000) >> 16) / 255f, ((colour & 0x0000ff00) >> 8) / 255f, ((colour & 0x000000ff) >> 0) / 255f));
			// localisation
			string[] localised = new string[languageCount];
			// Copies language columns in enum order; a row with fewer columns leaves the rest
			// null, and extra columns are ignored.
			for (int language = 0, tokenIndex = 3; language < languageCount && tokenIndex < tokens.Length; ++language, ++tokenIndex)
			{
				localised[language] = tokens[tokenIndex];
			}
			data.textData.Add(localised);
		}
	}

	private void SetCurrentDisplayData(string value, Color colour)
	{
		if (displayText != null)
		{
			displayText.text = value;
			displayText.color = colour;
		}
		currentDisplayData = value;
		currentDisplayColour = colour;
	}
}
