/// <summary>
/// The player's firefly energy.
/// </summary>
public class FireflyManager : NonScriptableSingleton<FireflyManager> {
	public static event System.Action UpdateEnergy_Event;

	public static bool isFireflyAvailable { get { return false; } }

	public static bool isFreeEnergyAvail { get { return false; } }

	public static int wastedEnergy { get { return 0; } }

	public int energy { get { return 0; } }

	public static void SetFireflyAvailable() {
	}

	public static void IncreaseWasted(int amount) {
	}
}
