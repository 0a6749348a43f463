/// <summary>
/// The ad networks' wrapper: interstitials after a won level and rewarded videos for fireflies.
/// </summary>
public class AdManager : NonScriptableSingleton<AdManager> {
	public enum AdType {
		Ogury,
		IronSourceInterstitial,
		IronSourceRewardedVideo
	}

	public static bool InterstitialFlag;
	public static int InterstitialCounter;

	public bool bolsheNePokazyvat { get { return false; } }

	public bool canEarnFirefly { get { return false; } }

	public bool wantEarnFirefly { get { return false; } }

	public void Load() {
	}

	public bool CanShow(AdType type) {
		return false;
	}

	public void ShowAdv(AdType type) {
	}

	public void SetBolsheNePokazyvat() {
	}
}
