/*
 * Preview prompt with localized texts. Accepting logs an analytics event and sends the player to
 * the menu at the first level; refusing logs a different event and only hides the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeholdPopup : PopupBase {
	public TextMesh mess;
	public TextMesh button1;
	public TextMesh button2;

	bool _look;

	public override void BuildGUI() {
		mess.text = LocaleManager.GetText("preview");
		button1.text = LocaleManager.GetText("preview.ok");
		button2.text = LocaleManager.GetText("preview.cansel");
	}
	
	protected override void CloseGUI () {
	}

	void OnLook() {
        string evName = "Go to level select menu by promo popup OK";
        Dictionary<string, string> evData = new Dictionary<string, string>();
        // The current level is logged before SetCurrentLevel moves it to world 1, its first level.
        evData.Add("Level: ", PlayerProfile.currentLevel.Value.ToString());
        AnalyticsManager.LogEventWithArgs(evName, evData);
        _look = true;
		// Profile and menu settings change before the unload begins, and CloseAll empties the
		// popup stack at once, without fades, before the scene fade starts.
		NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(1, 0);
		MainMenuManager.SetBehold();
		MainMenuManager.EnableMainMenuOnLoad(false);
		NonScriptableSingleton<PopupManager>.instance.CloseAll();
		SingleScript<GameManager>.instance.UnloadWithFade(SceneType.MENU);
    }
    
    void OnCansel() {
        string evName = "Go to level select menu by promo popup Refused";
        Dictionary<string, string> evData = new Dictionary<string, string>();
        evData.Add("Level: ", PlayerProfile.currentLevel.Value.ToString());
        AnalyticsManager.LogEventWithArgs(evName, evData);
        // Refusing removes only this popup; the level and scene stay as they are.
        NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
    }
}
