/// <summary>
/// The ad networks' wrapper: interstitials after a won level and rewarded videos for fireflies.
/// A rewarded video watched to the end grants fireflies and shows the thanks popup.
/// </summary>
public class AdManager : NonScriptableSingleton<AdManager> {
	public enum AdType {
		Ogury,
		IronSourceInterstitial,
		IronSourceRewardedVideo
	}

	private const string APP_KEY = "YOUR_AD_NETWORKS_APP_KEY";

	/// <summary>
	/// Fireflies granted for one watched rewarded video.
	/// </summary>
	private const int REWARD_FLIES = 5;

	/// <summary>
	/// True after a rewarded video: the win popup then skips one interstitial and clears it.
	/// </summary>
	public static bool InterstitialFlag;
	/// <summary>
	/// Interstitials shown since the start.
	/// </summary>
	public static int InterstitialCounter;

	private bool _isLoaded;
	private bool _bolsheNePokazyvat;

	/// <summary>
	/// The player asked not to be offered videos again (saved).
	/// </summary>
	public bool bolsheNePokazyvat { get { return _bolsheNePokazyvat; } }

	public bool canEarnFirefly { get { return CanShow(AdType.IronSourceRewardedVideo); } }

	/// <summary>
	/// A video can be offered with the offer popup.
	/// </summary>
	public bool wantEarnFirefly { get { return !_bolsheNePokazyvat && canEarnFirefly; } }

	public void Load() {
		if (_isLoaded) {
			return;
		}
		_isLoaded = true;
		_bolsheNePokazyvat = SaveManager.GetBolsheNePokazyvat();
		AdNetworks.VideoRewarded_Event += OnVideoRewarded;
		AdNetworks.Init(APP_KEY);
	}

	public bool CanShow(AdType type) {
		return _isLoaded && AdNetworks.IsReady(GetPlacement(type));
	}

	public void ShowAdv(AdType type) {
		if (CanShow(type)) {
			AdNetworks.Show(GetPlacement(type));
		}
	}

	public void SetBolsheNePokazyvat() {
		_bolsheNePokazyvat = true;
		SaveManager.SaveBolsheNePokazyvat();
	}

	private static AdNetworks.Placement GetPlacement(AdType type) {
		switch (type) {
			case AdType.Ogury:
				return AdNetworks.Placement.OguryInterstitial;
			case AdType.IronSourceInterstitial:
				return AdNetworks.Placement.IronSourceInterstitial;
			default:
				return AdNetworks.Placement.IronSourceRewardedVideo;
		}
	}

	private void OnVideoRewarded() {
		SaveManager.SaveRewardedFlies(SaveManager.GetRewardedFlies() + REWARD_FLIES);
		InterstitialFlag = true;
		FireflyManager.SetFireflyAvailable();
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.REWARD_FLIES);
	}
}
