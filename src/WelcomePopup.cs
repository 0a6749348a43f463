/*
 * Shows the welcome popup. While no other popup is up, it hides the menu GUI, or deactivates the
 * game GUI when there is no menu, and it restores that GUI on close. Building sets the localized
 * title and records now as the last bonus date, and OK saves the welcome flag and hides the popup.
 */
using System;
using UnityEngine;

public class WelcomePopup : PopupBase {
    public TextMesh titleText;

    void OnOK() {
        SaveManager.SetWelcomeFlag(true);
        PopupManager.instance.HidePopup(this);
    }

    public override void BuildGUI() {
        if (!PopupManager.instance.isPopup) {
            if (!MenuGUI.isNull)
                MenuGUI.instance.Hide();
            else if (!GameGUI.isNull)
                GameGUI.instance.gameObject.SetActive(value: false);
        }

        this.titleText.text = LocaleManager.GetText("welcome.text.1");
        SaveManager.SetLastBonusDate(DateTime.Now);
    }

    protected override void CloseGUI() {
        if (!PopupManager.instance.isPopup) {
            if (!MenuGUI.isNull)
                MenuGUI.instance.Show();
            else if (!GameGUI.isNull)
                GameGUI.instance.gameObject.SetActive(value: true);
        }
    }
}
