/*
 * Main menu overlay. BuildGUI shows the current firefly energy and subscribes to purchase energy
 * updates so the counter stays current. It then sets the firefly button's visibility, destroys the
 * two social buttons and the extra button, and centres the buttons that remain along x. CloseGUI
 * removes the energy subscription that BuildGUI added, so each opening needs that pair of calls in
 * that order. Play either moves the camera and logs the chosen world, or starts the opening
 * cutscene if it has not finished, and then hides this popup. The other handlers open the
 * settings, firefly or achievements popup, or an external page when the network is reachable.
 */
using UnityEngine;
using System.Collections.Generic;

// MainMenu popup
public class MainMenuPopup : PopupBase
{

	public GameObject fireflyButton;
	public GameObject facebookButton;
	public GameObject twitterButton;
	public GameObject gameCenterButton;
	public GameObject elnodorButton;
	public TextMesh counterFF;

	public override void BuildGUI()
	{
		counterFF.text = NonScriptableSingleton<FireflyManager>.instance.energy.ToString();
		// Paired with the removal in CloseGUI; OnUpdateEnergy rewrites the counter each time the
		// event fires.
		PurchaseProcessor.UpdateEnergy_Event += OnUpdateEnergy;
		CheckBtn();
		List<Transform> btns = new List<Transform>(4);
		
		AnalyticsManager.LogEventSimple("Go to main menu");
		Destroy(facebookButton);
		Destroy(twitterButton);
		btns.Add(gameCenterButton.transform);
		Destroy(elnodorButton);
		int count = btns.Count;
		int i = 0;
		foreach (Transform btn in btns)
		{
			Vector3 pos = btn.position;
			// Spaces the buttons 60 units apart, centred on x = 0. With three buttons, i = 0, 1, 2
			// gives x = -60, 0, 60; with the single button added here, x = 0.
			pos.x = (i - (count - 1f)/2f)*60f;
			btn.position = pos;
			i++;
		}
	}

	public override void RefreshGUI()
	{
		CheckBtn();
	}
	
	protected override void CloseGUI()
	{
		PurchaseProcessor.UpdateEnergy_Event -= OnUpdateEnergy;
	}
	
	public void OnPlay()
	{
		// Outside the opening scene, Play moves the camera to the current world. Inside it, Play
		// starts the opening cutscene unless that has already finished.
		if(Application.loadedLevelName != "CSOpening")
		{
			SingleScript<CameraController>.instance.ZoomToCurrent();
			// The world number is stored zero-based, so one is added for the logged value.
			Dictionary<string, string> parametrs = new Dictionary<string, string>()
			{
				{"TREE_NAME: ", (SingleScript<MainMenuManager>.instance.currentWorldNum + 1).ToString()},
			};
			AnalyticsManager.LogEventWithArgs("Go to level select menu", parametrs);
		}
		else if(!SingleScript<CSOpenCutscene>.instance.isFinished)
		{
			SingleScript<CSOpenCutscene>.instance.StartCS();
		}
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
	
	public void OnSettings()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.SETTINGS);
	}

	private void OnFirefly()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.FIREFLY);
	}


	void OnUpdateEnergy()
	{
		counterFF.text = NonScriptableSingleton<FireflyManager>.instance.energy.ToString();
	}

	void OnGameCenter()
	{
		//Analytics
		AnalyticsManager.LogEventSimple("GameCenter visit");

		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.ACHIEVMENTS);
	}

	void OnFacebook()
	{
		AnalyticsManager.LogFacebook("Open page");
		// With no network at all, a failure popup is shown instead of trying to open the page.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			OpenFacebook();
		}
		else
		{
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.FB);
		}
	}
	
	void OnTwitter()
	{
		AnalyticsManager.LogTwitter("Open page");
		
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			OpenTwitter();
		}
		else
		{
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.TWITTER);
		}
	}

	void OnApplicationPause(bool pause)
	{
	}
	
	void OpenFacebook()
	{
		// Uses the installed app's own link scheme when its package is present, and the mobile web
		// page otherwise.
		if(SysCommon.IsPackageAppPresent("com.facebook.katana"))
		{
			Application.OpenURL("fb://page/100000000000001");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/examplegamepage");
		}   	
	}
	void OpenTwitter()
	{
		// Same choice as OpenFacebook: the app link if the package is installed, or the web page.
		if(SysCommon.IsPackageAppPresent("com.twitter.android"))
		{
			Application.OpenURL("twitter://user?screen_name=ExampleGamePage");
		}
		else
		{
			Application.OpenURL("https://mobile.twitter.com/ExampleGamePage");
		}
	}
	
	void CheckBtn()
	{
		// The button shows once entry [0][6] of the player profile is completed, or whenever
		// fireflies are flagged as available; otherwise it is hidden.
		if(NonScriptableSingleton<PlayerProfile>.instance[0][6].levelState == LevelState.COMPLETED || FireflyManager.isFireflyAvailable)
		{
			fireflyButton.SetActive(true);
		}
		else
		{
			fireflyButton.SetActive(false);
		}
	}
}
