/*
 * One video entry parsed by VideoDatabase, holding per-language and per-region URL overrides and
 * region visibility rules. These are resolved against the current LocManager language and region
 * code.
 */
using System.Collections.Generic;
using UnityEngine;

public class VideoData {
	public string guid;
	public string toySkuNumber;
	public string header;
	public string description;
	public int reward;
	public bool isNew = false;
	public bool is360 = false;
	public bool isLocal;
	public string videoURL;
	public string thumbURL;
	public Sprite thumbSprite;
	public Dictionary<LocManager.Languages, string> languageOverrides = new Dictionary<LocManager.Languages, string>();
	public Dictionary<string, string> regionOverrides = new Dictionary<string, string>();
	public HashSet<string> hiddenRegions = new HashSet<string>();
	public string singleRegion = string.Empty;

	public string Header() {
		// Headers "Trailer 1" through "Trailer 32" are rebuilt from a shared template; for
		// example, "Trailer 7" formats with i = 7. Other headers go through translation.
		for (int i = 1; i <= 32; i++) {
			if (header == "Trailer " + i) {
				return LocManager.BuildString("Trailer {number}", i);
			}
		}
		
		string localizedHeader = LocManager.Translate(header, LocManager.Category.Videos);
		// For Dutch, when the source header starts with "The ", that word is removed from the
		// translated text.
		if(LocManager.Instance.CurrentLanguage == LocManager.Languages.Dutch && header.IndexOf("The ") == 0) {
			localizedHeader = localizedHeader.Replace("The", string.Empty);
		}

		return localizedHeader;
	}

	/// <summary>
	/// A language override wins over a region override, which wins over the base URL.
	/// </summary>
	public string VideoURL() {
		string url;
		if (languageOverrides.TryGetValue(LocManager.Instance.CurrentLanguage, out url)) {
			return url;
		}
		if (regionOverrides.TryGetValue(LocManager.RegionCode(), out url)) {
			return url;
		}
		return this.videoURL;
	}

	/// <summary>
	/// A single region, when set, replaces the hidden-region list, and that comparison ignores
	/// case. The parser stores hidden regions in lower case and matches them against RegionCode as
	/// returned.
	/// </summary>
	public bool IsVisibleInCurrentRegion() {
		if (!string.IsNullOrEmpty(singleRegion)) {
			return singleRegion.ToLower() == LocManager.RegionCode().ToLower();
		} else {
			return !hiddenRegions.Contains(LocManager.RegionCode());
		}
	}
}
