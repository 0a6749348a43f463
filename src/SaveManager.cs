/*
 * Keeps the game's saved state in PlayerPrefs under string keys built per value. Per-level values
 * use the key prefix_world_level. Flags are ints where only 1 counts as set. Achievement progress
 * sits under Ach_ plus the achievement's name. SaveAchProgress also records each name in a
 * semicolon-separated index, and ClearProgress reads that index to find and delete those keys.
 */
using System;
using UnityEngine;

/// <summary>
/// Reads and writes everything the game keeps between sessions through PlayerPrefs. A new player
/// has nothing completed, bought or set.
/// </summary>
public static class SaveManager {
	/// <summary>
	/// Holds achievement names, each followed by ';', for example "a;b;".
	/// </summary>
	private const string ACH_NAMES_KEY = "AchNames";
	/// <summary>
	/// Holds object guids, each followed by ';', in the order they were saved.
	/// </summary>
	private const string ACH_OBJECTS_KEY = "AchObjects";

	/// <summary>
	/// For example, ("Stars", 1, 2) gives "Stars_1_2". Different prefixes keep a level's four
	/// values apart.
	/// </summary>
	private static string LevelKey(string name, int world, int level) {
		return name + "_" + world + "_" + level;
	}

	/// <summary>
	/// A missing key reads as 0, so an unset flag is false. Only a stored 1 counts as true.
	/// </summary>
	private static bool GetFlag(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
	private static void SetFlag(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	#region Levels
	public static LevelState GetLevelCompleteness(int world, int level) {
		// The stored int is cast straight back to LevelState, so the enum's numeric values must
		// stay fixed for existing saves to read correctly.
		return (LevelState)PlayerPrefs.GetInt(LevelKey("LevelState", world, level), (int)LevelState.CLOSED);
	}

	public static void SaveLevelCompleteness(int world, int level, LevelState state) {
		PlayerPrefs.SetInt(LevelKey("LevelState", world, level), (int)state);
	}

	public static int GetStarsForLevel(int world, int level) {
		return PlayerPrefs.GetInt(LevelKey("Stars", world, level), 0);
	}

	public static void SaveStarsForLevel(int world, int level, int stars) {
		PlayerPrefs.SetInt(LevelKey("Stars", world, level), stars);
	}

	public static float GetTimeForLevel(int world, int level) {
		return PlayerPrefs.GetFloat(LevelKey("Time", world, level), 0f);
	}

	public static void SaveTimeForLevel(int world, int level, float time) {
		PlayerPrefs.SetFloat(LevelKey("Time", world, level), time);
	}

	public static bool GetEnergyState(int world, int level) {
		return GetFlag(LevelKey("Energy", world, level));
	}

	public static void SaveEnergyState(int world, int level) {
		// This only ever sets the flag; within this class, only ClearProgress removes it.
		SetFlag(LevelKey("Energy", world, level), true);
	}

	/// <summary>
	/// Wipes the progress: levels, stars, times, harvested flies and achievements. Purchases and
	/// settings stay.
	/// </summary>
	public static void ClearProgress() {
		// The loops delete only 0-based indices below the PlayerProfile counts, so levels must be
		// saved with those same indices to be cleared.
		for (int world = 0; world < PlayerProfile.WORLDS_AMOUNT; world++) {
			for (int level = 0; level < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; level++) {
				PlayerPrefs.DeleteKey(LevelKey("LevelState", world, level));
				PlayerPrefs.DeleteKey(LevelKey("Stars", world, level));
				PlayerPrefs.DeleteKey(LevelKey("Time", world, level));
				PlayerPrefs.DeleteKey(LevelKey("Energy", world, level));
			}
		}
		// RemoveEmptyEntries drops the empty piece after the trailing ';', and also gives no names
		// when the index is missing: "a;b;" gives "a" and "b".
		foreach (string name in PlayerPrefs.GetString(ACH_NAMES_KEY).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
			PlayerPrefs.DeleteKey("Ach_" + name);
		}
		// The index is deleted only after the loop above, because the loop reads it to find the
		// Ach_ keys.
		PlayerPrefs.DeleteKey(ACH_NAMES_KEY);
		PlayerPrefs.DeleteKey(ACH_OBJECTS_KEY);
	}
	#endregion

	#region Achievements
	public static int GetAchProgress(string name) {
		return PlayerPrefs.GetInt("Ach_" + name, 0);
	}

	public static void SaveAchProgress(int progress, string name) {
		string names = PlayerPrefs.GetString(ACH_NAMES_KEY);
		// A plain Split keeps an empty last piece, which never matches a real name. Saving "c"
		// when the index is "a;b;" gives "a;b;c;", and saving "a" again leaves the index
		// unchanged.
		if (Array.IndexOf(names.Split(';'), name) < 0) {
			PlayerPrefs.SetString(ACH_NAMES_KEY, names + name + ";");
		}
		// Progress is overwritten, not added to the stored value.
		PlayerPrefs.SetInt("Ach_" + name, progress);
	}

	/// <summary>
	/// Remembers a level object that already counted towards an achievement.
	/// </summary>
	public static void SaveAchObjectState(string guid) {
		// The guid and its ';' are added on every call, whatever the list already holds.
		PlayerPrefs.SetString(ACH_OBJECTS_KEY, PlayerPrefs.GetString(ACH_OBJECTS_KEY) + guid + ";");
	}

	public static bool GetGoogleRefusedLogin() { return GetFlag("GoogleRefusedLogin"); }
	public static void SetGoogleRefusedLogin(bool value) { SetFlag("GoogleRefusedLogin", value); }
	#endregion

	#region Purchases
	public static bool GetAndroidPurchItm(string id) { return GetFlag("Purch_" + id); }
	public static void SaveAndroidPurchItm(string id, bool value) { SetFlag("Purch_" + id, value); }

	public static bool GetWorldsBought() { return GetFlag("WorldsBought"); }
	public static void SaveWorldsBought(bool value) { SetFlag("WorldsBought", value); }

	public static bool GetUnlockStatus() { return GetFlag("UnlockStatus"); }
	/// <summary>
	/// This flag can only be set, never cleared here.
	/// </summary>
	public static void SaveUnlockStatus() { SetFlag("UnlockStatus", true); }

	public static PlayerProfile.BuyState GetBoughtStatus(int world) {
		// A world with no saved status reads as NONE.
		return (PlayerProfile.BuyState)PlayerPrefs.GetInt("BoughtStatus_" + world, (int)PlayerProfile.BuyState.NONE);
	}

	public static void SaveBoughtStatus(int world, PlayerProfile.BuyState state) {
		PlayerPrefs.SetInt("BoughtStatus_" + world, (int)state);
	}

	public static int GetBoughtFlies(string name) { return PlayerPrefs.GetInt("BoughtFlies_" + name, 0); }
	public static void SaveBoughtFlies(string name, int amount) { PlayerPrefs.SetInt("BoughtFlies_" + name, amount); }

	public static int GetWastedEnergy() { return PlayerPrefs.GetInt("WastedEnergy", 0); }
	public static void SaveWastedEnergy(int amount) { PlayerPrefs.SetInt("WastedEnergy", amount); }

	public static bool GetFireflyAvailable() { return GetFlag("FireflyAvailable"); }
	public static void SaveFireflyAvailable() { SetFlag("FireflyAvailable", true); }

	public static int GetRewardedFlies() { return PlayerPrefs.GetInt("RewardedFlies", 0); }
	public static void SaveRewardedFlies(int amount) { PlayerPrefs.SetInt("RewardedFlies", amount); }

	public static bool GetBolsheNePokazyvat() { return GetFlag("BolsheNePokazyvat"); }
	public static void SaveBolsheNePokazyvat() { SetFlag("BolsheNePokazyvat", true); }

	/// <summary>
	/// The last price the store gave for a product; "???" before any.
	/// </summary>
	public static string GetPrice(string name) { return PlayerPrefs.GetString("Price_" + name, "???"); }
	public static void SavePrice(string name, string price) { PlayerPrefs.SetString("Price_" + name, price); }
	#endregion

	#region Settings
	/// <summary>
	/// Sound and music are on until switched off.
	/// </summary>
	public static bool GetSoundSettings(SoundType type) { return PlayerPrefs.GetInt("Sound_" + type, 1) == 1; }
	/// <summary>
	/// The key uses the enum's name, for example "Sound_MUSIC".
	/// </summary>
	public static void SaveSoundSettings(bool value, SoundType type) { SetFlag("Sound_" + type, value); }
	#endregion

	#region Rate and visits
	public static bool GetRateState() { return GetFlag("RateState"); }
	public static void SaveRateState() { SetFlag("RateState", true); }

	public static bool IsAlreadyLaterPressed() { return GetFlag("LaterPressed"); }
	public static void SaveAlreadyLaterPressed() { SetFlag("LaterPressed", true); }

	public static int GetTransitionCount() { return PlayerPrefs.GetInt("TransitionCount", 0); }
	public static void SaveTransitionCount(int count) { PlayerPrefs.SetInt("TransitionCount", count); }

	/// <summary>
	/// Counts the days on which the game was played: a new calendar day adds one and is saved.
	/// </summary>
	public static int GetPlayingDay() {
		// The date is in local time. A string compare means each calendar day is counted once, so
		// the first call on a new install returns 1.
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		int days = PlayerPrefs.GetInt("PlayingDays", 0);
		if (PlayerPrefs.GetString("LastPlayingDay") != today) {
			days++;
			PlayerPrefs.SetInt("PlayingDays", days);
			PlayerPrefs.SetString("LastPlayingDay", today);
		}
		return days;
	}

	/// <summary>
	/// The "o" format stores the full date and time in a form that DateTime.Parse can read back
	/// exactly.
	/// </summary>
	public static void SetLastBonusDate(DateTime date) { PlayerPrefs.SetString("LastBonusDate", date.ToString("o")); }
	public static void SetWelcomeFlag(bool value) { SetFlag("WelcomeFlag", value); }
	#endregion
}
