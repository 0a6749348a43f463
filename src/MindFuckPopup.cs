/*
 * Asks the player to watch a rewarded video ad. Once anything has been purchased, BuildGUI also
 * shows an unticked do-not-show-again checkbox and hides the menu GUI if one exists. Accepting
 * marks the video as shown, requests the ad and hides the popup. On close, a ticked checkbox tells
 * the ad manager to stop offering the ad, a declined offer is logged as a skip, and the callback
 * passed through ParseArgs runs if one was given.
 */
using UnityEngine;
using System.Collections.Generic;

public class MindFuckPopup : PopupBase
{
	public TextMesh title;
	public TextMesh cbText;
	public GameObject checkBox;
	/// <summary>
	/// Set by ParseArgs from args[0], which must be a System.Action or the cast throws. It is
	/// invoked last in CloseGUI.
	/// </summary>
	System.Action _lastAction;

	/// <summary>
	/// Stays null unless the checkbox branch ran, so CloseGUI's null check skips the never-show
	/// step when nothing was purchased.
	/// </summary>
	GameObject _check;

	bool _videoHasShown;

	public override void BuildGUI()
	{
		title.text = LocaleManager.GetText("advertisement");

		// Do not show again (only once something has been purchased)
		if(PurchaseProcessor.isAnyPurch)
		{
			checkBox.SetActive(true);
			cbText.gameObject.SetActive(true);
			cbText.text = LocaleManager.GetText("do.not.show");
			_check = checkBox.transform.Find("icon").gameObject;
			_check.SetActive(false);

			if(!SingleScript<MenuGUI>.isNull)
			{
				SingleScript<MenuGUI>.instance.Hide();
			}
		}
	}

	void OnOk()
	{
		_videoHasShown = true;
		NonScriptableSingleton<AdManager>.instance.ShowAdv(AdManager.AdType.IronSourceRewardedVideo);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnCansel()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
	
	protected override void CloseGUI()
	{
		// CheckBox
		if(_check != null && _check.activeSelf)
		{
			NonScriptableSingleton<AdManager>.instance.SetBolsheNePokazyvat();
			Dictionary<string, string> parametrs = new Dictionary<string, string>()
			{
				{"Level: ", ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1)},
			};
			AnalyticsManager.LogEventWithArgs("VideoAd Never Show Again (new)", parametrs);
		}
		
		// Analytics
		Dictionary<string, string> skipParams = new Dictionary<string, string>()
		{
			{"Level: ", ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1)},
		};
		// Logged only when the video was not accepted.
		if(!_videoHasShown)
		{
			AnalyticsManager.LogEventWithArgs("VideoAd Skip (new)", skipParams);
		}

		if(_lastAction != null)
		{
			_lastAction();
		}
	}

	/// <summary>
	/// Flips the tick. It relies on _check having been set in BuildGUI.
	/// </summary>
	void OnCheck()
	{
		_check.SetActive(!_check.activeSelf);
	}
	
	public override void ParseArgs(object[] args)
	{
		_lastAction = (System.Action)args[0];
	}
}
