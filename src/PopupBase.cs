/*
 * Base for every popup. Open starts a fade of the child named PopupRoot from transparent to opaque
 * black, or sets it opaque at once, and then calls BuildGUI. Close calls CloseGUI first, then
 * fades out and destroys the popup object. Subclasses fill in the virtual hooks for building,
 * refreshing, closing, post-fade steps and argument parsing. isInFade is true while a fade
 * coroutine is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class PopupBase : CustomBehaviour
{
	/// <summary>
	/// Alpha changes by 2.5 per second, so a full fade takes about 0.4 seconds.
	/// </summary>
	const float FADE_SPEED = 2.5f;

	/// <summary>
	/// Found in Awake. Open, both fades and EnableStuff assume it exists; DisableStuff checks for
	/// null.
	/// </summary>
	private GameObject _rootObject;
	protected bool _isInFade = false;
	public bool isInFade
	{
		get
		{
			return _isInFade;
		}
	}
	
	void Awake()
	{
		// Ищем корневой объект
		_rootObject = transform.Find("PopupRoot").gameObject;
	}

	public void Open(bool withFade = true)
	{
		if(withFade)
		{
			StartCoroutine(FadeIn());
		}
		else
		{
			_rootObject.GetComponent<Renderer>().material.SetColor("_Color",  new Color(0.0f, 0.0f, 0.0f, 1.0f));
		}
		BuildGUI();
	}

	public void Close(bool withFade)
	{
		// Subclass cleanup runs before the object goes away, whether or not the close fades.
		CloseGUI();
		if(withFade)
		{
			StartCoroutine(FadeOut());
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public virtual void BuildGUI()
	{
	}
	
	public virtual void RefreshGUI()
	{
	}
	
	protected virtual void CloseGUI()
	{
	}
	
	protected virtual void PostFadeIn()
	{
	}

	protected virtual void PostFadeOut()
	{
	}
	
	#region parameters
	
	public virtual void ParseArgs(Dictionary<string, string> args)
	{

	}
	
	public virtual void ParseArgs(object[] args)
	{

	}
	#endregion

	public void EnableStuff()
	{
		for (int i = 0; i < _rootObject.transform.childCount; i++)
		{
			_rootObject.transform.GetChild(i).gameObject.SetActive(true);
		}
	}
	
	public void DisableStuff()
	{
		if(_rootObject != null)
		{
			for (int i = 0; i < _rootObject.transform.childCount; i++)
			{
				_rootObject.transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}


	protected void _configureButton(GameObject buttonOn, GameObject buttonOff, bool enabled)
	{
		buttonOn.SetActive(enabled);
		buttonOff.SetActive(!enabled);
	}

	IEnumerator FadeIn()
	{
		_isInFade = true;
		float alpha = 0.0f;
		while(alpha < 1.0f)
		{
			_rootObject.GetComponent<Renderer>().material.SetColor("_Color",  new Color(0.0f, 0.0f, 0.0f, alpha));
			yield return null;
			// Alpha rises after the yield, so the first frame draws alpha 0. The exact value 1 is
			// set after the loop because the last step can overshoot.
			alpha += Time.deltaTime * FADE_SPEED;
		}
		_rootObject.GetComponent<Renderer>().material.SetColor("_Color",  new Color(0.0f, 0.0f, 0.0f, 1.0f));
		PostFadeIn();
		_isInFade = false;
	}

	// Destroy in the end
	IEnumerator FadeOut()
	{
		_isInFade = true;
		float alpha = 1.0f;
		// Children are hidden first, so only the root's backdrop fades out.
		DisableStuff();
		while(alpha > 0.0f)
		{
			_rootObject.GetComponent<Renderer>().material.SetColor("_Color",  new Color(0.0f, 0.0f, 0.0f, alpha));
			yield return null;
			alpha -= Time.deltaTime * FADE_SPEED;
		}
		_rootObject.GetComponent<Renderer>().material.SetColor("_Color",  new Color(0.0f, 0.0f, 0.0f, 0.0f));
		PostFadeOut();
		Destroy(gameObject);
		_isInFade = false;
	}
}
