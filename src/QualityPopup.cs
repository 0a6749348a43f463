/*
 * Graphics quality chooser with check buttons for low, middle and high. BuildGUI records the level
 * in effect on opening, labels the buttons and marks the current one. Each choice applies its
 * level at once through Platform.SetLevel and re-marks the buttons. On close, if the level differs
 * from the recorded one, all popups close, the change is logged and a scene is reloaded: the menu
 * scene reloads as the menu, and any other scene goes to the opening.
 */
using UnityEngine;
using System.Collections.Generic;

public class QualityPopup : PopupBase 
{
	public TextMesh text;
	/// <summary>
	/// Needs at least three entries in low, middle, high order, because BuildGUI and CheckBox index
	/// 0 to 2 directly.
	/// </summary>
	public GameObject[] CheckButtons;
	private CheckButton[] _buttons;
	/// <summary>
	/// Compared in CloseGUI with the level in effect on close. Choosing a level and then switching
	/// back to the original counts as no change.
	/// </summary>
	HardwareLevel _curlevel;
	
	public override void BuildGUI() 
	{
		_curlevel = Platform.hardwareLevel;
		text.text = LocaleManager.GetText("settings");
		CheckButtons[0].GetComponentInChildren<TextMesh>().text = LocaleManager.GetText("settings.low");
		CheckButtons[1].GetComponentInChildren<TextMesh>().text = LocaleManager.GetText("settings.mid");
		CheckButtons[2].GetComponentInChildren<TextMesh>().text = LocaleManager.GetText("settings.high");

		_buttons = new CheckButton[CheckButtons.Length];
		for(int i = 0; i < _buttons.Length; ++i)
		{
			_buttons[i] = CheckButtons[i].GetComponent<CheckButton>();
		}
		CheckBox();
	}
	
	protected override void CloseGUI()
	{
		if(_curlevel != Platform.hardwareLevel)
		{
			NonScriptableSingleton<PopupManager>.instance.CloseAll();

			//Analytics
			string eventStr = "Change graphics";
			Dictionary<string, string> analyticsParams = new Dictionary<string, string>()
			{
				{"SET_TO:", Platform.hardwareLevel.ToString()},
			};
			AnalyticsManager.LogEventWithArgs(eventStr, analyticsParams);

			if(Application.loadedLevelName == "MenuScene")
			{
				SingleScript<InputManager>.instance.SetEnable(false);
				SceneLoader.LoadScene(SceneType.MENU);
			}
			else
			{
				SceneLoader.LoadScene(SceneType.OPENING);
			}
		}
	}

	
	void CheckBox()
	{
		for(int i = 0; i < _buttons.Length; ++i)
		{
			// All buttons are cleared first so that only the one for the current level ends up
			// active. A level outside the three cases leaves none active.
			_buttons[i].Deactivate();
		}
		switch(Platform.hardwareLevel)
		{
			case HardwareLevel.LOW:
				_buttons[0].Activate();
				break;
			case HardwareLevel.MIDDLE:
				_buttons[1].Activate();
				break;
			case HardwareLevel.HIGH:
				_buttons[2].Activate();
				break;
			
		}
	}
	
	void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
	
	void On1()
	{
		Platform.SetLevel(HardwareLevel.LOW);
		CheckBox();
	}
	
	void On2()
	{
		Platform.SetLevel(HardwareLevel.MIDDLE);
		CheckBox();
	}
	
	void On3()
	{
		Platform.SetLevel(HardwareLevel.HIGH);
		CheckBox();
	}
}
