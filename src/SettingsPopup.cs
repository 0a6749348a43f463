/*
 * Settings popup. BuildGUI destroys every object listed in disablieds and adds a quality button
 * loaded from resources, pointed at this popup. It then sets the sound and music toggles from the
 * sound manager's current state. Most handlers open another popup (levels, credits, reset, reset
 * info, achievements, language, restore or quality) or hide this one. The two toggles keep their
 * flags in step with the on/off buttons, log each switch and pass it to the sound manager.
 */
using UnityEngine;

//Option popup
public class SettingsPopup : PopupBase
{
	private bool _soundEnable = false;
	private bool _musicEnable = false;
	
	public GameObject soundButtonOn;
	public GameObject soundButtonOff;
	public GameObject musicButtonOn;
	public GameObject musicButtonOff;

	public GameObject cloudButtonOn;
	public GameObject cloudButtonOff;

	public GameObject progressButton;
	public GameObject redeemButton;
	public GameObject restoreButton;

	public GameObject[] disablieds;

	public override void BuildGUI()
	{
		for(int i = 0; i < disablieds.Length; ++i)
		{
			disablieds[i].SetActive(false);
			// Deactivated first because Destroy only takes effect at the end of the frame, so the
			// objects disappear at once.
			Destroy(disablieds[i]);
		}
		// The quality button sits at x = 0, 10 units below the popup's position, and is parented
		// to the popup's first child.
		Vector3 pos = new Vector3(0, transform.position.y - 10.0f, 0.0f);
		GameObject qualityButton = Instantiate(Resources.Load("Android/q_button"), pos, Quaternion.Euler(270.0f, 180.0f, 0.0f)) as GameObject;
		qualityButton.transform.parent = transform.GetChild(0);
		qualityButton.GetComponent<GolButton>().target = gameObject;

		// Flags start from the sound manager's state, so each toggle flips whatever is actually in
		// effect.
		_soundEnable = SoundManager.CanPlaySounds;
		_musicEnable = SoundManager.CanPlayMusic;
		_configureButton(soundButtonOn, soundButtonOff, _soundEnable);
		_configureButton(musicButtonOn, musicButtonOff, _musicEnable);

		CheckBtn();
	}

	public override void RefreshGUI()
	{
		CheckBtn();
	}

	void CheckBtn()
	{
		// The reset button is hidden on first launch, and the redeem button, when assigned, is
		// always hidden; RefreshGUI reapplies this.
		progressButton.SetActive(!PlayerProfile.isFirstLaunch);
		if(redeemButton != null)
		{
			redeemButton.SetActive(false);
		}
	}

	void OnLevels()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LEVELS);
	}
	
	void OnCredits()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.CREDITS);
	}
	
	void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
	
	void OnProgressReset()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.PROGRESS);
	}

	void OnProgressInfo()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.PROGRESS_INFO);
	}

	void OnAchievments()
	{
		//Analytics
		AnalyticsManager.LogEventSimple("Achievments menu");
		
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.ACHIEVMENTS);
	}
	
	void OnSound()
	{
		_soundEnable = !_soundEnable;
		_configureButton(soundButtonOn, soundButtonOff, _soundEnable);

		//Analytics
		string eventStr = "Switch sound state - " + (_soundEnable ? "on" : "off");
		AnalyticsManager.LogEventSimple(eventStr);

		SoundManager.SwitchSounds(_soundEnable);
	}

	public void OnMusic()
	{
		_musicEnable = !_musicEnable;
		_configureButton(musicButtonOn, musicButtonOff, _musicEnable);
		
		//Analytics
		string eventStr = "Switch music state - " + (_musicEnable ? "on" : "off");
		AnalyticsManager.LogEventSimple(eventStr);
		
		SoundManager.SwitchMusic(_musicEnable);
		// Turning music back on also starts the track at once; turning it off only switches the
		// setting.
		if(_musicEnable)
		{
			SoundManager.PlayMusic("Epic", false);
		}
	}
	
	void OnRedeemCode()
	{
	}
	
	void OnLanguage()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LANGUAGE);
	}

	void OnRestore()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.RESTORE);
	}

	void OnQuality()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.Q_SET);
	}
}
