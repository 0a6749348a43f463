/*
 * Rate prompt with rate, never and later choices, each reported to the rate manager before the
 * popup hides. If the menu GUI was showing when the popup opened, it is hidden then and shown
 * again by whichever choice is taken.
 */
using UnityEngine;

public class RatePopup : PopupBase
{
	public TextMesh titleLabel;
	public TextMesh okLabel;
	public TextMesh cancelLabel;
	public TextMesh laterLabel;

	/// <summary>
	/// Stays false when the menu GUI was already hidden, so the handlers never show a GUI that was
	/// not visible before.
	/// </summary>
	private bool _returnMenuGui = false;
	
	public override void BuildGUI()
	{
		titleLabel.text = LocaleManager.GetText("Rate.title");
		okLabel.text = LocaleManager.GetText("Rate.ok");
		cancelLabel.text = LocaleManager.GetText("Rate.never");
		laterLabel.text = LocaleManager.GetText("Rate.later");

		if(SingleScript<MenuGUI>.instance.isShowing)
		{
			SingleScript<MenuGUI>.instance.Hide();
			_returnMenuGui = true;
		}
		SoundManager.PlaySound("RatePopUp", false);
	}
	
	void OnOk()
	{
		NonScriptableSingleton<RateManager>.instance.Rate();
		if(_returnMenuGui)
		{
			SingleScript<MenuGUI>.instance.Show();
		}
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnCancel()
	{
		NonScriptableSingleton<RateManager>.instance.Done();
		if(_returnMenuGui)
		{
			SingleScript<MenuGUI>.instance.Show();
		}
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnLater()
	{
		NonScriptableSingleton<RateManager>.instance.Later();
		if(_returnMenuGui)
		{
			SingleScript<MenuGUI>.instance.Show();
		}
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
