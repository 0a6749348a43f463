/// <summary>
/// The player's firefly energy: the flies harvested on the levels (the fly-less first levels of
/// world 1 count as harvested, a starting gift), the bought packs and the ad rewards, less what
/// was spent. Everything is read from and written to SaveManager, so it survives a restart.
/// </summary>
public class FireflyManager : NonScriptableSingleton<FireflyManager> {
	public static event System.Action UpdateEnergy_Event;

	/// <summary>
	/// Fireflies per energy pack, FFEnergyPack1 to FFEnergyPack4.
	/// </summary>
	private readonly int[] _packFlies = { 18, 50, 108, 255 };

	/// <summary>
	/// True once level 7 of world 1 is completed or fireflies were bought or earned.
	/// </summary>
	public static bool isFireflyAvailable {
		get {
			return SaveManager.GetFireflyAvailable() || NonScriptableSingleton<PlayerProfile>.instance[0][6].levelState == LevelState.COMPLETED;
		}
	}

	/// <summary>
	/// True while there is energy to spend without buying any.
	/// </summary>
	public static bool isFreeEnergyAvail { get { return instance.energy > 0; } }

	public static int wastedEnergy { get { return SaveManager.GetWastedEnergy(); } }

	public int energy {
		get {
			int result = harvestedEnergy + boughtEnergy + SaveManager.GetRewardedFlies() - wastedEnergy;
			// A progress reset drops the harvested flies but not what was spent.
			return result > 0 ? result : 0;
		}
	}

	private int harvestedEnergy {
		get {
			int result = 0;
			for (int world = 0; world < PlayerProfile.WORLDS_AMOUNT; world++) {
				LevelStates[] levels = NonScriptableSingleton<PlayerProfile>.instance[world];
				for (int level = 0; level < levels.Length; level++) {
					if (levels[level].flyHarvested) {
						result++;
					}
				}
			}
			return result;
		}
	}

	private int boughtEnergy {
		get {
			int result = 0;
			for (int i = 0; i < _packFlies.Length; i++) {
				result += SaveManager.GetBoughtFlies("FFEnergyPack" + (i + 1)) * _packFlies[i];
			}
			return result;
		}
	}

	/// <summary>
	/// Called when fireflies were bought or earned: they stay available from now on.
	/// </summary>
	public static void SetFireflyAvailable() {
		SaveManager.SaveFireflyAvailable();
		RaiseUpdate();
	}

	/// <summary>
	/// Spends energy: the spent total is raised and saved.
	/// </summary>
	public static void IncreaseWasted(int amount) {
		SaveManager.SaveWastedEnergy(wastedEnergy + amount);
		RaiseUpdate();
	}

	private static void RaiseUpdate() {
		if (UpdateEnergy_Event != null) {
			UpdateEnergy_Event();
		}
	}
}
