using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The saved player, stored as JSON by SaveManager. Computed members are not saved.
/// </summary>
public class User {
	const int NORMAL_LEVELS = 105;
	const int BONUS_LEVELS = 25;

	public string Version;
	// Json.NET adds the loaded levels to this list; a save without them is topped up (CreateJungleLevels).
	public List<Lvl> Levels = new List<Lvl>();

	public int Coins;
	public bool RemoveAds;
	public long LuckyCat;
	public long SkipLevelVideo;
	public long LastTimeWatchedAd;
	public long LastTimeWatchedInterstitial;
	public bool PushActivated;
	public bool ShowOrbitOrInterstitial;
	public bool ShowStartView;
	public int SpheresCreated;
	public int SpheresDestroyed;
	public string RateMe;
	public int RateMeCount;
	public bool HasSeenGameFinishedView;
	public bool NeedsFacebook;
	public bool NeedsFacebookProfileModal;
	public bool NeedsTutorial;
	public float LastMapPosition;
	public bool IsLanguageSet;
	public string Language;
	public bool PlayMusic;
	public bool PlaySound;
	public float textureScale;
	public bool hasBeenCalibrated;
	/// <summary>Set by a paid all-levels purchase.</summary>
	public bool HasAllLevels;

	/// <summary>Normal levels with stars.</summary>
	[JsonIgnore]
	public int LevelsCompleted {
		get { return GetNormalLevels().Count(level => level.Stars > 0); }
	}

	[JsonIgnore]
	public int BonusLevelsCompleted {
		get { return GetBonusLevels().Count(level => !level.Locked); }
	}

	public void Init() {
		Version = SaveManager.VERSION;
		NeedsTutorial = true;
		NeedsFacebook = true;
		NeedsFacebookProfileModal = true;
		ShowStartView = true;
		PlayMusic = true;
		PlaySound = true;
		textureScale = 3;
		CreateJungleLevels();
	}

	/// <summary>
	/// Adds the levels the list lacks, keeping the progress of those it has.
	/// </summary>
	public void CreateJungleLevels() {
		AddLevels("Level", NORMAL_LEVELS, false);
		AddLevels("Bonus", BONUS_LEVELS, true);
	}

	void AddLevels(string prefix, int count, bool isBonus) {
		for(int number = 1; number <= count; number++) {
			string id = prefix + number;
			if(GetLevel(id) == null)
				Levels.Add(new Lvl { ID = id, Number = number, Name = id, Locked = true, IsBonus = isBonus });
		}
	}

	/// <summary>
	/// The stored level itself (null for an unknown id), so changes to it are saved.
	/// </summary>
	public Lvl GetLevel(string id) {
		return Levels.Find(level => level.ID == id);
	}

	/// <summary>
	/// The normal levels by number, then the bonus levels by number.
	/// </summary>
	public List<Lvl> GetAllLevels() {
		List<Lvl> levels = GetNormalLevels();
		levels.AddRange(GetBonusLevels());
		return levels;
	}

	public List<Lvl> GetNormalLevels() {
		return Levels.Where(level => !level.IsBonus).OrderBy(level => level.Number).ToList();
	}

	public List<Lvl> GetBonusLevels() {
		return Levels.Where(level => level.IsBonus).OrderBy(level => level.Number).ToList();
	}

	public void UpdateLevel(Lvl level, bool save = false) {
		Levels[Levels.FindIndex(stored => stored.ID == level.ID)] = level;
		if(save)
			SaveManager.Save();
	}

	/// <summary>
	/// The highest number of an unlocked normal level (0 for a new user). Without the all-levels
	/// purchase it stays below the last number, so the map's next node (index + 1) exists.
	/// </summary>
	public int GetCurrentLevelIndex() {
		List<Lvl> levels = GetNormalLevels();
		int index = levels.Where(level => !level.Locked).Select(level => level.Number).DefaultIfEmpty(0).Max();
		return HasAllLevels ? index : Mathf.Min(index, levels.Count - 1);
	}

	/// <summary>
	/// Coins for the new stars of a level, tripled while the multiplier is active.
	/// </summary>
	public void GainCoins(int previousStars, int newStars) {
		int coins = Mathf.Clamp(newStars - previousStars, 0, 3);
		Coins += RewardAdsManager.Instance.IsMultiplierActive() ? coins * 3 : coins;
	}
}

/// <summary>
/// A level's saved progress; ID is also its scene name.
/// </summary>
public class Lvl {
	public string ID;
	public int Number;
	public string Name;
	public int Stars;
	public bool Locked;
	public float PlayTime;
	public bool IsBonus;
	public bool IsBonusPlayable;
	public bool HasBeenShared;
	public bool HasBeenTweeted;
}
