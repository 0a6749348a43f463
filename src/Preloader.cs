/*
 * Startup scene. After SysCommon setup in Awake, a coroutine fades the screen to black, swaps the
 * logo for the loading plane and fades back in. It then loads the managers, waits one frame and
 * starts loading the opening scene on first launch or the menu scene otherwise.
 */
using System;
using System.Collections;
using UnityEngine;

public class Preloader : MonoBehaviour
{
	private void Awake()
	{
		SysCommon.Sutup();
	}

	private void Start()
	{
		base.StartCoroutine(this.MegaLoad(new Action(this.LoadGeneralStuff)));
	}

	private void LoadLevel()
	{
		if (PlayerProfile.isFirstLaunch)
		{
			Application.LoadLevelAsync("CSOpening");
		}
		else
		{
			// The playing day is read only on later launches, before the menu loads.
			SaveManager.GetPlayingDay();
			Application.LoadLevelAsync("MenuScene");
		}
	}

	private void LoadGeneralStuff()
	{
		SingleScript<AchManager>.instance.Load();
		NonScriptableSingleton<ScoreManager>.instance.Load();
		SingleScript<ResourcesManager>.instance.Load();
		AnalyticsManager.SetUp();
		PurchaseManager.SetUp();
		NotificationManager.SetUp();
		NonScriptableSingleton<AdManager>.instance.Load();
	}

	private IEnumerator MegaLoad(Action func)
	{
		this.loadingText.text = LocaleManager.GetText("Loading");
		yield return base.StartCoroutine(this.FadeDown());
		this.logoRenderer.gameObject.SetActive(false);
		this.loadingPlane.SetActive(true);
		yield return base.StartCoroutine(this.FadeUp());
		func.Invoke();
		// One frame passes after the managers load before the scene load begins.
		yield return null;
		this.LoadLevel();
		yield break;
	}

	private IEnumerator FadeUp()
	{
		// Fades the black overlay from opaque to clear; at FADE_SPEED 1.5 this takes about two
		// thirds of a second. The last SetColor fixes any overshoot from the final step.
		float alpha = 1f;
		while (alpha > 0f)
		{
			this.fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
			alpha -= Time.deltaTime * this.FADE_SPEED;
			yield return null;
		}
		this.fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 0f));
		yield break;
	}

	private IEnumerator FadeDown()
	{
		// Mirror of FadeUp, taking the overlay from clear to fully black.
		float alpha = 0f;
		while (alpha < 1f)
		{
			this.fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
			alpha += Time.deltaTime * this.FADE_SPEED;
			yield return null;
		}
		this.fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 1f));
		yield break;
	}

	public GameObject loadingPlane;

	public TextMesh loadingText;

	public MeshRenderer fadeRenderer;

	public MeshRenderer logoRenderer;

	private readonly float FADE_SPEED = 1.5f;
}
