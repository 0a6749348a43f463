/*
 * Holds player progress: a 6 × 25 grid of level states, per-world purchase states, a whole-game
 * purchase flag and a donate-unlock flag, all loaded from SaveManager when the singleton is built.
 * Static accessors work out availability, completion, star totals and the current level from that
 * grid. Completion, harvest and purchase methods update memory and write each change back through
 * SaveManager. The donate flag overrides the completion and star checks, so every world counts as
 * complete and full.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class PlayerProfile : NonScriptableSingleton<PlayerProfile> {
    /// <summary>
    /// NONE is still locked, BOUGHT is paid with money, and SUCKED is paid with fireflies, as set
    /// by SetWorldBought.
    /// </summary>
    public enum BuyState { NONE, BOUGHT, SUCKED }

    public const int WORLDS_AMOUNT = 6;
    public const int LEVEL_PER_WORLD_AMOUNT = 25;
    public const int REQUIRED_STARS_PER_WORLD_AMOUNT = 70;
    public const int FIREFLIES_TO_BUY = 50;

    /// <summary>
    /// Levels 0 to 6 of world 0 load with their fly already marked harvested.
    /// </summary>
    private const int FLYLESS_LEVELS = 7;

    private KeyValuePair<int, int> _currentLevel;
    private LevelStates[][] _levelProgress;
    /// <summary>
    /// One entry per world after the first: index i describes world i + 1, since world 0 is never
    /// bought.
    /// </summary>
    private BuyState[] _buyStates = new BuyState[WORLDS_AMOUNT - 1];
    private bool _unlockedForDonate;
    private bool _isWorldsBoughtWholly;

    public PlayerProfile() {
        Load();
    }

    public static bool IsEachWorldUnlocked { get { return (instance._isWorldsBoughtWholly || instance._buyStates.All(s => s != BuyState.NONE)); } }
    public static bool IsEachWorldLocked { get { return (!instance._isWorldsBoughtWholly && instance._buyStates.All(s => s == BuyState.NONE)); } }
    /// <summary>
    /// Example: world 3 reads _buyStates[2], and world 0 is always unlocked.
    /// </summary>
    public static bool IsWorldUnlocked(int world) { return world == 0 ? true : instance._buyStates[world - 1] != BuyState.NONE || instance._isWorldsBoughtWholly; }

    public LevelStates[] this[int index] { get { return _levelProgress[index]; } }
    public static KeyValuePair<int, int> currentLevel { get { return instance._currentLevel; } }

    /// <summary>
    /// First launch means level 0 of world 0 has never been completed.
    /// </summary>
    public static bool isFirstLaunch
    { get { return (instance._levelProgress[0][0].levelState != LevelState.COMPLETED); } }

    /// <summary>
    /// Example: the game is done when the last world's final level is completed and total stars
    /// reach 6 × 70 = 420, or after the donate unlock.
    /// </summary>
    public static bool isGameDone
    { get { return ((IsWorldComplited(WORLDS_AMOUNT - 1) && starsAmount >= WORLDS_AMOUNT * REQUIRED_STARS_PER_WORLD_AMOUNT)
                         || instance._unlockedForDonate); } }

    public static LevelStates currentLevelStatus
    { get { return instance._levelProgress[instance._currentLevel.Key][instance._currentLevel.Value]; } }

    public static int starsAmount {
        get {
            int amount = 0;
            for (int i = 0; i < WORLDS_AMOUNT; i++) {
				amount += GetStarsForWorld(i);
			}

            return amount;
        }
    }
    /// <summary>
    /// Only available worlds contribute, so completions in a world whose predecessor isn't full are
    /// left out.
    /// </summary>
    public static List<LevelStates> completedLevels {
        get {
            List<LevelStates> completed = new List<LevelStates>();
			for (int i = 0; i < WORLDS_AMOUNT; i++) {
                if (IsWorldAvailable(i)) {
                    completed.AddRange(instance._levelProgress[i].Where(level => level.levelState == LevelState.COMPLETED));
                }
			}

			return completed;
		}
    }
    /// <summary>
    /// Counts from world 0 and stops at the first incomplete world, so a completed world after a
    /// gap is not counted.
    /// </summary>
    public static int CompletedWorlds {
        get {
            int result = 0;
            for (int i = 0; i < WORLDS_AMOUNT; i++) {
                if (IsWorldComplited(i)) {
                    result++;
                } else {
                    break;
                }
            }
            return result;
        }
    }
    public static int requiredStarsForCurrentWorld {
        get { return GetRequiredStarsForWorld(instance._currentLevel.Key); }
    }
    public static int starsAmountForCurrentWorld {
        get { return GetStarsForWorld(instance._currentLevel.Key); }
    }
    public static bool starsEnoughForCurrentWorld {
        get { return StarsEnoughForWorld(instance._currentLevel.Key); }
    }
    public static LevelStates[] completedLevelsForCurrentWorld {
        get { return GetCompletedLevelsForWorld(instance._currentLevel.Key); }
    }
    public static bool isCurrentWorldCompleted {
        get { return IsWorldComplited(instance._currentLevel.Key); }
    }
    public static bool isCurrentWorldFull {
        get { return IsWorldFull(instance._currentLevel.Key); }
    }
    /// <summary>
    /// Returns the highest index of the unbroken run of available worlds starting at 0, or 0 when
    /// world 1 is unavailable.
    /// </summary>
    public static int lastAvailWorld {
        get {
            int maxWorld = 0;
            for (int i = 1; i < WORLDS_AMOUNT; i++) {
                if (IsWorldAvailable(i)) {
                    maxWorld = i;
                } else {
                    break;
                }
            }
            return maxWorld;
        }
    }

    public static int GetScoreForLevel(int world, int level) {
		LevelStates state = instance._levelProgress[world][level];
		return ScoreManager.GetScoreForLevel(state.gotStars, state.time, new KeyValuePair<int, int>(world, level));
	}
	
	/// <summary>
	/// A world becomes available once the previous one is full; world 0 always is.
	/// </summary>
	public static bool IsWorldAvailable(int index) {
		return (index == 0) ? true : IsWorldFull(index - 1);
	}

	public static bool IsWorldComplited(int index) {
        // Complete means the last level, index 24, is completed.
        return instance._levelProgress[index][LEVEL_PER_WORLD_AMOUNT - 1].levelState == LevelState.COMPLETED || instance._unlockedForDonate;
	}

    public static bool IsWorldFull(int index) {
        // Full adds a running star threshold summed over all worlds: world index 2 needs 3 × 70 =
        // 210 stars in total, not in that world alone.
        return ((IsWorldComplited(index) && starsAmount >= (index + 1) * REQUIRED_STARS_PER_WORLD_AMOUNT) || instance._unlockedForDonate);
    }

    public static LevelStates[] GetCompletedLevelsForWorld(int world) {
		return instance._levelProgress[world].Where(level => level.levelState == LevelState.COMPLETED).ToArray();
	}

	public static LevelStates[] GetAllLevelsForWorld(int world) {
		return instance._levelProgress[world];
	}

	public static int GetStarsForWorld(int world) {
		// Only completed levels count toward stars.
		LevelStates[] states = GetCompletedLevelsForWorld(world);
		int result = 0;
		for (int i = 0; i < states.Length; i++) {
			result += states[i].gotStars;
		}
		return result;
	}

	public static bool StarsEnoughForWorld(int world) {
        return (starsAmount >= (world + 1) * REQUIRED_STARS_PER_WORLD_AMOUNT) || instance._unlockedForDonate;
	}

	public static int GetRequiredStarsForWorld(int world) { return (world + 1) * REQUIRED_STARS_PER_WORLD_AMOUNT; }

	public void Load() {
		// Purchase save slots are 1-based (i + 1), matching SetWorldBought.
		_isWorldsBoughtWholly = SaveManager.GetWorldsBought();
		for (int i = 0; i < _buyStates.Length; i++) {
			_buyStates[i] = SaveManager.GetBoughtStatus(i + 1);
		}
		_unlockedForDonate = SaveManager.GetUnlockStatus();
        _levelProgress = new LevelStates[WORLDS_AMOUNT][];
        for (int world = 0; world < WORLDS_AMOUNT; world++) {
            _levelProgress[world] = new LevelStates[LEVEL_PER_WORLD_AMOUNT];
            for (int level = 0; level < LEVEL_PER_WORLD_AMOUNT; level++) {
                LevelState state = SaveManager.GetLevelCompleteness(world, level);
                int stars = SaveManager.GetStarsForLevel(world, level);
                float time = SaveManager.GetTimeForLevel(world, level);
				bool hasFlyBeenHarvested = SaveManager.GetEnergyState(world, level);
                // Level 0 of each world starts opened unless it is already completed. A stored
                // time of zero or less becomes Single.MaxValue, so any real finish time beats it
                // in fCompleteLevel.
                _levelProgress[world][level] = new LevelStates() {
					levelState = (level == 0 && state != LevelState.COMPLETED) ? LevelState.OPENED : state,
					gotStars = stars,
					time = time <= 0 ? Single.MaxValue : time,
					flyHarvested = (world == 0 && level < FLYLESS_LEVELS) ? true : hasFlyBeenHarvested
				};
            }
        }
    }

    public static void CompleteCurLevel(int stars, float time) {
        instance.fCompleteLevel(PlayerProfile.currentLevel.Key, PlayerProfile.currentLevel.Value, stars, time);
    }
    public static void CompleteLevel(KeyValuePair<int, int> level, int stars, float time) {
        instance.fCompleteLevel(level.Key, level.Value, stars, time);
    }
    public static void CompleteLevel(int world, int levelNum, int stars, float time) {
        instance.fCompleteLevel(world, levelNum, stars, time);
    }
    /// <summary>
    /// Keeps best records: completion is set once, stars only rise and time only falls, and each
    /// change is saved separately. Finishing a level below index 24 opens the next one if it was
    /// LOCKED; the last level opens nothing.
    /// </summary>
    private void fCompleteLevel(int world, int levelNum, int stars, float time) {
        if (_levelProgress[world][levelNum].levelState != LevelState.COMPLETED) {
            _levelProgress[world][levelNum].levelState = LevelState.COMPLETED;
            SaveManager.SaveLevelCompleteness(world, levelNum, LevelState.COMPLETED);
        }
        if (stars > _levelProgress[world][levelNum].gotStars) {
            _levelProgress[world][levelNum].gotStars = stars;
            SaveManager.SaveStarsForLevel(world, levelNum, stars);
        }
        if (time < _levelProgress[world][levelNum].time) {
            _levelProgress[world][levelNum].time = time;
            SaveManager.SaveTimeForLevel(world, levelNum, time);
        }
        if (levelNum < (LEVEL_PER_WORLD_AMOUNT - 1) &&
            _levelProgress[world][levelNum+1].levelState == LevelState.LOCKED) {
            _levelProgress[world][levelNum+1].levelState = LevelState.OPENED;
            SaveManager.SaveLevelCompleteness(world, levelNum+1, LevelState.OPENED);
        }
    }
	
	public static void HarvestFly() {
		HarvestFly(currentLevel);
	}
	public static void HarvestFly(KeyValuePair<int, int> level) {
		HarvestFly(level.Key, level.Value);
	}
	public static void HarvestFly(int world, int levelNum) {
        instance._levelProgress[world][levelNum].flyHarvested = true;
		SaveManager.SaveEnergyState(world, levelNum);
	}

    public void SetCurrentLevel(int world, int level) {
        _currentLevel = new KeyValuePair<int, int>(world, level);
    }

	public void UnlockEverything() {
		for (int world = 0; world < WORLDS_AMOUNT; world++) {
			for (int level = 0; level < LEVEL_PER_WORLD_AMOUNT; level++) {
				// Zero stars and a time of 1000 leave better existing records untouched while
				// marking all 150 levels complete.
				fCompleteLevel(world, level, 0, 1000);
			}
		}
        _unlockedForDonate = true;
        SaveManager.SaveUnlockStatus();
        SetWorldsBought();
        // Achievement popups are blocked before the completion achievement is granted.
        SingleScript<AchManager>.instance.BlockShowing();
        SingleScript<AchManager>.instance.AchievementDone("AchGameCompleted");
    }

    public void SetWorldsBought() {
        _isWorldsBoughtWholly = true;
        SaveManager.SaveWorldsBought(true);
    }
    /// <summary>
    /// World 0 is ignored. Other worlds are stored at world − 1 and saved under their 1-based
    /// number.
    /// </summary>
    public void SetWorldBought(int world, bool isSucked) {
        if (world == 0) return;
        _buyStates[world - 1] = isSucked ? BuyState.SUCKED : BuyState.BOUGHT;
        SaveManager.SaveBoughtStatus(world, _buyStates[world - 1]);
    }
}
