/*
 * Language picker built from check-box buttons. Building destroys entry 8, labels the remaining
 * entries with language names in their own script, caches a CheckButton for each, and remembers
 * the current locale. Each language handler sets the locale and calls CheckBox, which clears every
 * check mark and ticks the one for the current code. On close a language-change event is logged
 * only when the locale differs from the one seen on opening.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguagePopup : PopupBase
{
	public GameObject[] LanguageButtons;
	string _cashedLang;
	CheckButton[] _buttons;

	public override void BuildGUI() {
		// Entry 8 has no handler or locale code, so handlers 10 and 11 map to indices 9 and 10.
		// Destroy takes effect at the end of the frame, so the loop below may still cache this
		// entry; later CheckBox calls skip it because a destroyed object tests false.
		Destroy(LanguageButtons[8]);

		// LanguageButtons must hold at least eleven entries.
		LanguageButtons[0].GetComponentInChildren<TextMesh>().text = "English";
		LanguageButtons[1].GetComponentInChildren<TextMesh>().text = "Français";
		LanguageButtons[2].GetComponentInChildren<TextMesh>().text = "Deutsch";
		LanguageButtons[3].GetComponentInChildren<TextMesh>().text = "Русский"; //"Russian";
		LanguageButtons[4].GetComponentInChildren<TextMesh>().text = "Italiano";
		LanguageButtons[5].GetComponentInChildren<TextMesh>().text = "Español"; //"Spanish";
		LanguageButtons[6].GetComponentInChildren<TextMesh>().text = "한국어"; //"Korean";
		LanguageButtons[7].GetComponentInChildren<TextMesh>().text = "日本語"; //"Japan";
		LanguageButtons[9].GetComponentInChildren<TextMesh>().text = "Português";
		LanguageButtons[10].GetComponentInChildren<TextMesh>().text = "Português\nbrasileiro";

		// _buttons has the same length as LanguageButtons so the indices line up; empty entries
		// stay null and are skipped.
		_buttons = new CheckButton[LanguageButtons.Length];

		for(int i = 0; i < _buttons.Length; i++) {
			if(LanguageButtons[i])
				_buttons[i] = LanguageButtons[i].GetComponent<CheckButton>();
		}

		_cashedLang = LocaleManager.CurLang;
		CheckBox();
	}

	protected override void CloseGUI() {
		if(_cashedLang != LocaleManager.CurLang) {
			AnalyticsManager.LogEventWithArgs("Change language", new System.Collections.Generic.Dictionary<string, string>()
															{
																{"SET_TO:",LocaleManager.CurLang},
															});
		}
	}

	void CheckBox() {
		for(int i = 0; i < _buttons.Length; i++) {
			if(_buttons[i])
				_buttons[i].Deactivate();
		}

		// Each locale code maps to a fixed button index, and any unlisted code ticks English.
		switch(LocaleManager.CurLang) {
			case "en": _buttons[0].Activate(); break;
			case "fr": _buttons[1].Activate(); break;
			case "de": _buttons[2].Activate(); break;
			case "ru": _buttons[3].Activate(); break;
			case "it": _buttons[4].Activate(); break;
			case "es": _buttons[5].Activate(); break;
			case "ko": _buttons[6].Activate(); break;
			case "jp": _buttons[7].Activate(); break;
			case "pt": _buttons[9].Activate(); break;
			case "pt-BR": _buttons[10].Activate(); break;
			default:
				_buttons[0].Activate(); break;
		}
	}

	void OnBack() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnLanguage1() {
		LocaleManager.SetLocale("en");
		CheckBox();
	}

	void OnLanguage2() {
		LocaleManager.SetLocale("fr");
		CheckBox();
	}

	void OnLanguage3() {
		LocaleManager.SetLocale("de");
		CheckBox();
	}

	void OnLanguage4() {
		LocaleManager.SetLocale("ru");
		CheckBox();
	}

	void OnLanguage5() {
		LocaleManager.SetLocale("it");
		CheckBox();
	}

	void OnLanguage6() {
		LocaleManager.SetLocale("es");
		CheckBox();
	}

	void OnLanguage7() {
		LocaleManager.SetLocale("ko");
		CheckBox();
	}

	void OnLanguage8() {
		LocaleManager.SetLocale("jp");
		CheckBox();
	}

	void OnLanguage10() {
		LocaleManager.SetLocale("pt");
		CheckBox();
	}

	void OnLanguage11() {
		LocaleManager.SetLocale("pt-BR");
		CheckBox();
	}
}
