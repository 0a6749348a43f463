/*
 * Shows what the current world needs to unlock and offers a purchase that unlocks everything.
 * BuildGUI fills in the price, or "???" before the product list arrives. It writes each line of
 * the world's localized text into its own text mesh, inserting the required star count and placing
 * two star icons beside the numbers. OnPurchase subscribes to the purchase events and shows a
 * loading wheel; any outcome, and closing the popup, unsubscribes and hides the wheel. A completed
 * purchase unlocks everything and fades to the menu scene.
 */
using UnityEngine;
using System;

public class UnlockWorldPopup : PopupBase
{
	/// <summary>
	/// One entry per line of the localized unlock text, so the text must not have more lines than
	/// this array.
	/// </summary>
	public TextMesh[] titleText;
	public GameObject buttonBuy;
	public TextMesh starsText;
	public TextMesh buttonText;
	/// <summary>
	/// Fraction of a text mesh's width used to push the star icons off the centre of their line.
	/// </summary>
	readonly float SHIFT_FACTOR = 0.1f;

	public Transform star1;
	public Transform star2;
	PopupBase _loadingPopup = null;

	public override void BuildGUI()
	{
		string cost = PurchaseManager.isProductListReceived ? PurchaseManager.purchaseItems["Unlock"].formattedPrice : "???";
		buttonText.text = LocaleManager.GetText("AllLevelsUnlockMoney").Replace("*", cost); 

		int worldIndex = SingleScript<MainMenuManager>.instance.currentWorldNum;

		// The requirement grows linearly: world index 2 needs twice the per-world amount, and
		// index 0 needs none.
		int starsReq = PlayerProfile.REQUIRED_STARS_PER_WORLD_AMOUNT * worldIndex;
		int starLine = 0;
		string[] lines = LocaleManager.GetText("Unlock" + (worldIndex + 1)).Split('\n');
		for(int i = 0; i < lines.Length; ++i)
		{
			// The line containing '*' gets the star count, and starLine records its index for
			// star2's placement.
			if(lines[i].Contains("*"))
			{
				starLine = i;
				lines[i] = lines[i].Replace('*', ' ');
				int commaIndex = lines[i].IndexOf(",");
				if(commaIndex >= 0)
				{
					titleText[i].text = lines[i].Substring(0, commaIndex) + starsReq + "       ,";

					//Message alligment for ru locale
					if (LocaleManager.CurLang == "ru")
					{
						star1.localPosition = new Vector3(titleText[i].GetComponent<Renderer>().bounds.size.x * 0.5f - titleText[i].GetComponent<Renderer>().bounds.size.x * (SHIFT_FACTOR*0.5f), 0.0f, 0.0f);
					}
					else
					{
						star1.localPosition = new Vector3(titleText[i].GetComponent<Renderer>().bounds.size.x * 0.5f - titleText[i].GetComponent<Renderer>().bounds.size.x * SHIFT_FACTOR, 0.0f, 0.0f);
					}


				}
				else
				{
					titleText[i].text = lines[i] + starsReq;
					star1.localPosition = new Vector3(titleText[i].GetComponent<Renderer>().bounds.size.x * 0.5f + titleText[i].GetComponent<Renderer>().bounds.size.x * SHIFT_FACTOR, 0.0f, 0.0f);
				}
			}
			else
			{
				titleText[i].text = lines[i];
			}
		}
		starsText.text = PlayerProfile.starsAmount + "/" + starsReq;
		// star2 follows the have/need counter, offset by half the counter's width plus a share of
		// the star line's width.
		star2.localPosition = new Vector3(starsText.GetComponent<Renderer>().bounds.size.x * 0.5f + titleText[starLine].GetComponent<Renderer>().bounds.size.x * SHIFT_FACTOR, 0.0f, 0.0f);
		SingleScript<MenuGUI>.instance.Hide();
		// Unless every world is already unlocked, the buy button and its price label are hidden.
		if(!PlayerProfile.IsEachWorldUnlocked)
		{
			Extensions.GetAllChildrenList(transform).Find(ch => ch.name == "BuyButton").gameObject.SetActive(false);
			buttonText.gameObject.SetActive(false);
		}
		//Analytics
		AnalyticsManager.LogEventSimple("Unlock_worlds pressed");
	}

	protected override void CloseGUI()
	{
		UnsubscribePurchaseEvents();
		SingleScript<MenuGUI>.instance.Show();
	}

	void OnClose()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnPurchase()
	{
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("Unlock", 1);
	}

	#region Handlers
	void SubscribePurchasesEvents()
	{
		PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;

		// Kept so that UnsubscribePurchaseEvents can hide the wheel again.
		_loadingPopup = NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
	}

	void UnsubscribePurchaseEvents()
	{
		PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;

		// Repeated calls do nothing more, since removing absent handlers has no effect and the
		// wheel reference is cleared. A purchase handler and then CloseGUI both call this.
		if(_loadingPopup != null)
		{
			NonScriptableSingleton<PopupManager>.instance.HidePopup(_loadingPopup);
			_loadingPopup = null;
		}
	}

	void PurchaseDone_Handler(string obj)
	{
		UnsubscribePurchaseEvents();

		NonScriptableSingleton<PlayerProfile>.instance.UnlockEverything();

		AnalyticsManager.LogEventSimple("com.elnodor.godoflight.unlock Successful");
		
		// Input is disabled before the fade to the menu scene; the popup hides last, which runs
		// CloseGUI.
		SingleScript<InputManager>.instance.SetEnable(false);
		SingleScript<CameraController>.instance.UnloadWithFade(SceneType.MENU);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void PurchaseNotDone_Handler()
	{
		UnsubscribePurchaseEvents();
		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
	}

	void PurchaseCansel_Handler()
	{
		UnsubscribePurchaseEvents();
	}
	#endregion
}
