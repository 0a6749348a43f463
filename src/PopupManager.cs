/*
 * Keeps the stack of open popups, newest at index 0, loading each from Prefabs/Popups by its type
 * name. Showing a new popup disables those below it, and hiding one re-enables and refreshes the
 * next. PopupFirstShownEvent reports true when the stack goes from empty to one popup and false
 * when HidePopup empties it. Every scene start closes all popups.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : NonScriptableSingleton<PopupManager> {
	//Event
	public static System.Action<bool> PopupFirstShownEvent;
	//Code
	public static GolButton selectedButton;

	bool _isFaiding;
	List<PopupBase> _activePopups = new List<PopupBase>();
	Vector3 _popupPos = new Vector3(0f, 400f, 0f);
	float _stepHeight = 40f;

	public PopupManager() {
		SceneLoader.StartScene_Event += SceneLoadHandler;
	}

	public bool isPopup { get { return _activePopups.Count > 0; } }
	public PopupBase currentPopup { get {
			if(isPopup)
				return _activePopups[0];
			else
				return null;
		} 
	}

	public bool isFaiding {
		get { return _isFaiding; }
		set { _isFaiding = value; }
	}
	
	public PopupBase ShowPopup(PopupTypes popupType, bool withFade = true) {
		Vector3 popupPos = _popupPos;
		// Each popup sits 40 units higher than the one before: with two open, a third lands at y =
		// 400 + 2*40 = 480.
		popupPos.y += _activePopups.Count * _stepHeight;
		GameObject popup = Object.Instantiate(Resources.Load("Prefabs/Popups/"+popupType.ToString()), popupPos, Quaternion.identity) as GameObject;
		PopupBase popupRef = popup.GetComponent<PopupBase>();
		popupRef.Open(withFade);
		_activePopups.Insert(0, popupRef);
		if(_activePopups.Count > 1) {
			for(int i=1; i<_activePopups.Count; i++) {
				_activePopups[i].DisableStuff();
			}
		} else {
			if(PopupFirstShownEvent != null)
				PopupFirstShownEvent(true);
		}
		return popupRef;
	}

	public PopupBase ShowPopup(PopupTypes popupType, Dictionary<string, string> args, bool withFade = true) {
		PopupBase popupRef = ShowPopup(popupType, withFade);
		// ParseArgs runs after Open, so a popup handles its arguments when it is already opened.
		popupRef.ParseArgs(args);
		return popupRef;
	}

	public PopupBase ShowPopup(PopupTypes popupType, object[] args, bool withFade = true) {
		PopupBase popupRef = ShowPopup(popupType, withFade);
		popupRef.ParseArgs(args);
		return popupRef;
	}

	public PopupBase ShowFailPopup(FailPopupTypes popupType, bool withFade = true) {
		PopupBase popupRef = ShowPopup(PopupTypes.FAIL, withFade);
		(popupRef as FailPopup).SetUp(popupType);
		return popupRef;
	}

	public void HidePopup(PopupBase popup, bool withFade = true) {
		// The popup is removed before Close, so the popup beneath it becomes current before it is
		// re-enabled.
		_activePopups.Remove(popup);
		popup.Close(withFade);
		if(_activePopups.Count > 0) {
			_activePopups[0].EnableStuff();
			_activePopups[0].RefreshGUI();
		} else {
			if(PopupFirstShownEvent != null)
				PopupFirstShownEvent(false);
		}

	}

	public void HideCurrentPopup(bool withFade = true) {
		if(isPopup)
			HidePopup(_activePopups[0], withFade);
	}

	public void CloseAll() {
		// Popups close without fade, and PopupFirstShownEvent is not raised here.
		while(_activePopups.Count > 0) {
			PopupBase popup = _activePopups[0];
			_activePopups.RemoveAt(0);
			popup.Close(false);
		}
	}

	void SceneLoadHandler(SceneType cur, SceneType prev) {
		CloseAll();
	}	

}
