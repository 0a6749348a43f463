/*
 * Restores earlier purchases. OK subscribes three handlers to the purchase manager's restore
 * events and starts the restore. One result hides the popup; the other hides it and shows a server
 * failure popup. The unlock handler applies the restored item list to the profile, closes all
 * popups and returns to the menu scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class RestorePopup : PopupBase {
    public TextMesh titleText;

    public override void BuildGUI() {
	    titleText.text = LocaleManager.GetText("Restore.title");
    }

	void OnOK()
	{
		PurchaseManager.RestorKu_Event += RestoreKuHandler;
		PurchaseManager.RestorNotKu_Event += RestoreNotKuHandler;
		PurchaseManager.RestorUnlock_Event += RestoreUnlockHandler;
		PurchaseManager.RestorePurchase();
	}

	void OnCancel()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void RestoreKuHandler()
	{
		PurchaseManager.RestorKu_Event -= RestoreKuHandler;
		PurchaseManager.RestorNotKu_Event -= RestoreNotKuHandler;
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void RestoreNotKuHandler()
	{
		PurchaseManager.RestorKu_Event -= RestoreKuHandler;
		PurchaseManager.RestorNotKu_Event -= RestoreNotKuHandler;
		PurchaseManager.RestorUnlock_Event -= RestoreUnlockHandler;
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
	}

	static void RestoreUnlockHandler(List<string> list)
	{
		PurchaseManager.RestorUnlock_Event -= RestoreUnlockHandler;
		// An "Unlock" entry unlocks everything; the world entries in the same list are still
		// applied afterwards.
		if(list.Contains("Unlock"))
		{
			Debug.Log("tadad3");
			NonScriptableSingleton<PlayerProfile>.instance.UnlockEverything();
		}
		foreach(string item in list)
		{
			if(item == "Worlds")
			{
				NonScriptableSingleton<PlayerProfile>.instance.SetWorldsBought();
			}
			else if(item.Contains("World"))
			{
				// For an item such as "World2", the character at index 5 is the world number, so 2
				// becomes index 1. An item exactly six characters long passes true as the second
				// argument.
				NonScriptableSingleton<PlayerProfile>.instance.SetWorldBought(int.Parse(item[5].ToString()) - 1, item.Length == 6);
			}
		}

		NonScriptableSingleton<PopupManager>.instance.CloseAll();
		// Without a camera controller the menu scene loads directly. Otherwise input is disabled
		// and the camera fades out into the menu scene.
		if(SingleScript<CameraController>.isNull)
		{
			SceneLoader.LoadScene(SceneType.MENU);
		}
		else
		{
			SingleScript<InputManager>.instance.SetEnable(false);
			SingleScript<CameraController>.instance.UnloadWithFade(SceneType.MENU);
		}
	}
}
