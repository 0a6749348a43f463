/*
 * The level-select overlay, made of back, next and previous buttons plus gamepad hints. Show turns
 * on the back button and world locks. It shows next and previous only in world view and only when
 * a neighbouring world index exists. Hide turns everything off, including the hints and locks. The
 * button handlers forward to the camera.
 */
using UnityEngine;

public class MenuGUI : SingleScript<MenuGUI>
{
	public GameObject backButton;
	public GameObject nextButton;
	public GameObject prevButton;
	
	public GameObject gamepadHintLevels;
	public GameObject gamepadHintWorlds;
	
	private bool _isShowing;
	
	public bool isShowing
	{
		get
		{
			return _isShowing;
		}
	}
	
	void Awake ()
	{
		InitialiseInstance ();
	}
	
	void Start ()
	{
	}
	
	private void OnBack ()
	{
		// In world view, Back returns to the main-menu popup. On a world's map it zooms out to the
		// world view.
		if (SingleScript<CameraController>.instance.isWorldView) {//back from worlds
			Hide ();
			NonScriptableSingleton<PopupManager>.instance.ShowPopup (PopupTypes.MAIN_MENU);
		} else {//back from map
			SingleScript<CameraController>.instance.OutZoom ();
		}
	}
	
	private void OnNext ()
	{
		SingleScript<CameraController>.instance.MoveToNext ();
	}
	
	private void OnPrev ()
	{
		SingleScript<CameraController>.instance.MoveToPrev ();
	}
	
	public void Hide ()
	{
		_isShowing = false;
		
		backButton.gameObject.SetActive (false);
		nextButton.gameObject.SetActive (false);
		prevButton.gameObject.SetActive (false);
		
		gamepadHintLevels.gameObject.SetActive (false);
		// Show never turns these hints on. They are only switched off here.
		gamepadHintWorlds.gameObject.SetActive (false);
		
		SingleScript<MainMenuManager>.instance.SetVisibleLocksInWorlds (false);
	}
	
	public void Show ()
	{
		_isShowing = true;
		
		backButton.gameObject.SetActive (true);
		
		
		SingleScript<MainMenuManager>.instance.SetVisibleLocksInWorlds (true);
		
		// Next appears for worlds 0 to 4 and previous for worlds above 0. World 0 therefore shows
		// only the next button.
		if (SingleScript<MainMenuManager>.instance.currentWorldNum < 5 && SingleScript<CameraController>.instance.isWorldView) {
			nextButton.gameObject.SetActive (true);
		}
		if (SingleScript<MainMenuManager>.instance.currentWorldNum > 0 && SingleScript<CameraController>.instance.isWorldView) {
			prevButton.gameObject.SetActive (true);
		}
	}
}
