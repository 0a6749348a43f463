/*
 * Drives the main-menu camera in two modes: a world view that slides sideways along a row of
 * worlds, and a zoomed local view that pans inside the current world's bounds. Handlers subscribed
 * in Awake receive InputManager events. Drags move the camera directly, and the end of a gesture
 * starts a coroutine that snaps back, glides with inertia, zooms in or out, or switches worlds.
 * The flags _isWorldView, _isViewChanging and _isInFadeNow are shared: a running transition blocks
 * new gestures, and a new gesture stops running coroutines except while a screen fade runs. Sky,
 * star and world darkness follow PlayerProfile's world fullness and are interpolated as the camera
 * travels between worlds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraController : SingleScript<CameraController>
{
	/// <summary>
	/// Drag-to-movement factor for world view. Awake rescales it by 1000 / Screen.height, so on a
	/// 2000-pixel screen it becomes 0.25, and a swipe across the same fraction of the screen moves
	/// the camera equally at any resolution.
	/// </summary>
	private float WORLD_TOUCH_COEF = 0.5f;
	/// <summary>
	/// A world-view swipe counts as a world change when its offset exceeds this many units per
	/// second of touch time. For example, a half-second touch needs more than 75 units.
	/// </summary>
	private readonly float WORLD_SHIFT_WAY_FACTOR = 150f;
	/// <summary>
	/// Constant x speed, in units per second per world crossed, that MoveToWorldPoint uses when
	/// changing worlds.
	/// </summary>
	private readonly float WORLD_SCROLL_SPEED = 1000f;
	/// <summary>
	/// Multiplied by a distance to give a speed. For the snap-back after a short swipe it is
	/// computed once, so the return lasts about a quarter second. In MoveBackWorld it is recomputed
	/// every frame.
	/// </summary>
	private readonly float WORLD_BACK_SCROLL_SPEED = 4f;
	
	private float LOCAL_TOUCH_COEF = 0.2f;
	/// <summary>
	/// Snap-back speed is this value times the offset, so MoveBackLocal takes about 0.2 s whatever
	/// the distance.
	/// </summary>
	private readonly float LOCAL_BACK_SPEED_FACTOR = 5f;
	
	/// <summary>
	/// Pinch-to-z factor, rescaled by screen height in Awake like the touch factors.
	/// </summary>
	private float MULTI_TOUCH_ZOOM_COEF = 0.3f;
	private readonly float ZOOM_SPEED = 1200f;
	
	/// <summary>
	/// Peak fraction of the last drag delta that MoveInertion applies per frame. It falls linearly
	/// to zero over _smoothMoveTime.
	/// </summary>
	private readonly float INERTIA_SPEED_FACTOR = 0.1f;
	
	public MeshRenderer fadeRenderer;
	public MeshRenderer fadeRendererSky;
	public MeshRenderer skyStarsRenderer;
	
	/// <summary>
	/// Closest camera z. The local view rests at this depth.
	/// </summary>
	public const float Z_POS_ZOOM_MAX = 550f;
	public const float Y_POS_REMOTENESS = 0f;
	/// <summary>
	/// Camera z in world view. Zooms that go beyond it snap to the world's remoteness position.
	/// </summary>
	public const float Z_POS_REMOTENESS = 1133f;
	
	/// <summary>
	/// Values written to the '_Trans' shader property. The dark values are used while a world is
	/// not full; see SetActualFade.
	/// </summary>
	public const float SKY_LIGHT_VALUE = 0f;
	public const float SKY_DARK_VALUE = 1f;
	
	public const float STUFF_LIGHT_VALUE = 0f;
	public const float STUFF_DARK_VALUE = 0.8f;
	
	/// <summary>
	/// Cap on the inertia duration in seconds. _smoothMoveTime comes from the length of a pixel
	/// delta, so even a fast flick glides for at most 0.7 s.
	/// </summary>
	private readonly float SMOOTH_TIME_LIMIT = 0.7f;
	
	/// <summary>
	/// Overlay alpha changes by this much per second, so a full fade takes about one second.
	/// </summary>
	private readonly float FADE_SPEED = 1f;
	
	public GameObject labelCamera;
	
	public GameObject comets;
	
	#region coefs
	
	/// <summary>
	/// Current local pan factors per axis. ClampTouchFator lowers them while the camera is dragged
	/// past the bounds.
	/// </summary>
	private float _xLocalTouchCoef;
	private float _yLocalTouchCoef;
	private float _multiTouchZoomCoef;
	
	/// <summary>
	/// Set from the length of the last drag delta, then capped and used as the inertia duration in
	/// seconds.
	/// </summary>
	private float _smoothMoveTime;
	
	
	#endregion
	/// <summary>
	/// True in the sideways world-row view, false when zoomed into a world.
	/// </summary>
	private bool _isWorldView;
	public bool isWorldView{get{return _isWorldView;}}
	/// <summary>
	/// Set by each transition coroutine for its whole run. While it is true, the gesture handlers
	/// and OutZoom do nothing.
	/// </summary>
	private bool _isViewChanging;
	
	public bool isViewChanging {get{ return _isViewChanging;}}
	
	/// <summary>
	/// Level loading is refused during a transition or in world view.
	/// </summary>
	public bool loadingForbidden {get{ return _isViewChanging || _isWorldView;}}
	/// <summary>
	/// Raised when a pinch starts and cleared only when the next single touch starts, so a finger
	/// left down after a pinch cannot drag or swipe.
	/// </summary>
	private bool _wasMulti;
	
	/// <summary>
	/// Last drag delta in pixels. MoveInertion replays it with decaying weight and may rewrite its
	/// components to steer the camera back into bounds.
	/// </summary>
	private Vector3 _lastDelta;
	
	/// <summary>
	/// Absolute x of item 1 of MainMenuManager. It is used as the world spacing for the swipe
	/// threshold and for fade progress during slides.
	/// </summary>
	public static float approximateWorldDistance
	{
		get{
			return Mathf.Abs(MainMenuManager.instance[1].transform.position.x);
		}
	}
	
	/// <summary>
	/// x of the world the camera belongs to before a drag or transition. It is the baseline for
	/// swipe offset, fade progress and MoveBackWorld's target.
	/// </summary>
	private float _oldWorldPos;
	
	/// <summary>
	/// Whether sky and stuff darkness must change while travelling. It is true when the two worlds
	/// differ in fullness.
	/// </summary>
	private bool _needFade;
	
	/// <summary>
	/// Change in finger separation on the last pinch frame. Its sign decides the zoom direction
	/// when the pinch ends.
	/// </summary>
	private float _multiTouchValue;
	
	/// <summary>
	/// Start and end times of a touch. Their difference scales the world-swipe threshold.
	/// </summary>
	private float _firstTime;
	private float _endTime;
	
	private float totalTouchTime
	{
		get
		{
			return _endTime - _firstTime;
		}
	}
	
	private float _curTouchCoef;
	
	private void Awake()
	{
		InitialiseInstance();
		
		// Pixel deltas are normalised to a 1000-pixel screen height. For example, a 500-pixel-tall
		// screen doubles each factor.
		float coef = 1000f / Screen.height;
		
		WORLD_TOUCH_COEF *= coef;
		LOCAL_TOUCH_COEF *= coef;
		MULTI_TOUCH_ZOOM_COEF *= coef;
		
		InputManager.instance.TouchBegan_Event += TouchBeganHandler;
		InputManager.instance.TouchMoved_Event += TouchMovedHandler;
		InputManager.instance.TouchEnded_Event += TouchEndedHandler;
		InputManager.instance.MultiTouchBegan_Event += MultiTouchBeganHandler;
		InputManager.instance.MultiTouchMoved_Event += MultiTouchMovedHandler;
		InputManager.instance.MultiTouchEnded_Event += MultiTouchEndedHandler;
	}
	
	private void Start()
	{
		// The screen starts black and fades in. FadeUp sets _isInFadeNow so that early touches do
		// not stop it.
		StartCoroutine(FadeUp());
	}
	
	private void TouchBeganHandler(iPhoneTouch touch, RaycastHit hit)
	{
		// A new single touch clears the pinch state so that dragging works again.
		_wasMulti = false;
		
		if (!_isViewChanging)
		{
			_firstTime = Time.time;
			
			// Stops glides, snaps and zooms so the finger takes over, but leaves a screen fade
			// running.
			if (!_isInFadeNow)
				StopAllCoroutines();
			
			if (_isWorldView)
			{
				_curTouchCoef = WORLD_TOUCH_COEF;
			}	
			else
			{
				// Reset to full speed. ClampTouchFator lowers them again as needed.
				_xLocalTouchCoef = LOCAL_TOUCH_COEF;
				_yLocalTouchCoef = LOCAL_TOUCH_COEF;
			}
		}
	}
	
	private void TouchMovedHandler(iPhoneTouch touch)
	{
		if (!_isViewChanging && !_wasMulti)
		{
			if (_isWorldView)
			{
				
				
				// Past the row ends (x above 0 or below the last world's x), the drag is damped by
				// distance. For example, 10 units beyond the end divides the base factor by 4.
				if (transform.position.x > 0f)
				{
					_curTouchCoef = WORLD_TOUCH_COEF / (1f + transform.position.x * 0.3f);
				}
				else if (transform.position.x < MainMenuManager.instance.lastWorld.remoteness.x)
				{
					_curTouchCoef = WORLD_TOUCH_COEF / (1f + (MainMenuManager.instance.lastWorld.remoteness.x - transform.position.x) * 0.3f);
				}
				else 
				{
					_curTouchCoef = WORLD_TOUCH_COEF;
				}
				
				Vector3 pos = transform.position;
				transform.position = new Vector3(pos.x + touch.deltaPosition.x * _curTouchCoef, pos.y, pos.z);
				// Sky and stuff darkness follow the drag toward the neighbouring world.
				UpdateSkyFadeTouch();
			}
			else
			{
				Vector3 pos = transform.position;
				pos.x += touch.deltaPosition.x * _xLocalTouchCoef;
				pos.y -= touch.deltaPosition.y * _yLocalTouchCoef;
				// Damping depends on the proposed position. When that position is out of bounds,
				// the move is recomputed from the current position with the reduced factors.
				if (ClampTouchFator(pos))
				{
					pos = transform.position;
					pos.x += touch.deltaPosition.x * _xLocalTouchCoef;
					pos.y -= touch.deltaPosition.y * _yLocalTouchCoef;
				}
				transform.position = pos;
				
				// Drag speed becomes the inertia duration. TouchEndedHandler caps it.
				_smoothMoveTime = touch.deltaPosition.magnitude;
				_lastDelta = touch.deltaPosition;
			}
		}
	}
	
	private void TouchEndedHandler(iPhoneTouch touch)
	{
		if (!_isViewChanging && !_wasMulti)
		{
			_endTime = Time.time;
			 
			if (_isWorldView)
			{
				// A tap with no movement zooms toward the tapped point, clamped into the world's
				// bounds at local depth. A locked world other than world 0 ignores the tap.
				if (!InputManager.instance.hasMoved)
				{
					if (MainMenuManager.instance.currentWorldNum > 0 && !PlayerProfile.IsWorldUnlocked(MainMenuManager.instance.currentWorldNum))
						return;
					
					Vector3 value = new Vector3(InputManager.instance.currentHitInfo.point.x, InputManager.instance.currentHitInfo.point.y, Z_POS_ZOOM_MAX); 
					Vector3 direction = ClampHitPoint(value) - transform.position;
					StartCoroutine(ZoomIn(ZOOM_SPEED, direction.normalized));	
				}
				else
				{
					// The swipe is judged against the current world's x, not against where the
					// touch started.
					_oldWorldPos = MainMenuManager.instance.currentWorld.remoteness.x;
					
					// Released beyond the row ends, the camera springs back instead of switching
					// worlds.
					if (transform.position.x > 0f || transform.position.x < MainMenuManager.instance.lastWorld.remoteness.x)
					{
						StartCoroutine(MoveBackWorld());
						return;
					}
					
					float value = transform.position.x - _oldWorldPos;
					float globValue = Mathf.Abs(value);
					// A swipe is global when it is fast or long. For example, a 0.5 s touch needs
					// more than 75 units, and any offset over 40% of the world spacing also
					// counts.
					if (globValue > WORLD_SHIFT_WAY_FACTOR * totalTouchTime
						|| globValue > approximateWorldDistance * 0.4f)
					{
						//Глобальный свап
						if (value > 0 && MainMenuManager.instance.currentWorldNum > 0)
						{
							//В прошлый мир
							MainMenuManager.instance.currentWorld.SwitchLevelsOff();
							// A positive offset means the camera moved toward +x, which leads to
							// the previous world index.
							MainMenuManager.instance.SetCurrentWorld(MainMenuManager.instance.currentWorldNum - 1);
							MainMenuManager.instance.currentWorld.SwitchLevelsOn();
							StartCoroutine(MoveToWorldPoint(WORLD_SCROLL_SPEED, true));
							
							Dictionary<string, string> param = new Dictionary<string, string>();
							// The logged number is the new world index plus one.
							param.Add("TREE_NAME: ", (MainMenuManager.instance.currentWorldNum+1).ToString());
							AnalyticsManager.LogEventWithArgs("Go to level select menu", param, false);
						}
						else if (value < 0 && MainMenuManager.instance.currentWorldNum < 5)
						{
							//В следующий мир	
							MainMenuManager.instance.currentWorld.SwitchLevelsOff();
							// A negative offset moves to the next world, up to index 5.
							MainMenuManager.instance.SetCurrentWorld(MainMenuManager.instance.currentWorldNum + 1);
							MainMenuManager.instance.currentWorld.SwitchLevelsOn();
							StartCoroutine(MoveToWorldPoint(WORLD_SCROLL_SPEED, true));
							
							Dictionary<string, string> param = new Dictionary<string, string>();
							param.Add("TREE_NAME: ", (MainMenuManager.instance.currentWorldNum+1).ToString());
							AnalyticsManager.LogEventWithArgs("Go to level select menu", param, false);
						}
					}
					else if (!Mathf.Approximately(globValue, 0f))
					{
						//локальный свап
						float distToReset = Mathf.Abs(transform.position.x - MainMenuManager.instance.currentWorld.remoteness.x);
						// Short swipe: return to the current world at a speed set once from the
						// distance.
						StartCoroutine(MoveToWorldPoint(WORLD_BACK_SCROLL_SPEED * distToReset, false));
					}
				}
			}
			else
			{
				// A drag that InputManager reports as moved and not wasStat glides on with
				// inertia. Otherwise, a camera outside the bounds snaps back.
				if (InputManager.instance.hasMoved && !InputManager.instance.wasStat)
				{
					if (_smoothMoveTime > SMOOTH_TIME_LIMIT)
						_smoothMoveTime = SMOOTH_TIME_LIMIT;
					
					StartCoroutine(MoveInertion());
						
				}
				else if (!IsInBounds(transform.position))
				{
					StartCoroutine(MoveBackLocal());
				}			
			}
		}
	}
	
	private void MultiTouchBeganHandler(iPhoneTouch t1, iPhoneTouch t2)
	{
		// Set before the lock check so that single-touch handling stays off even when the pinch is
		// ignored.
		_wasMulti = true;
		
		// Pinch zoom is disabled on a locked world other than world 0.
		if (MainMenuManager.instance.currentWorldNum > 0 
			&& !PlayerProfile.IsWorldUnlocked(MainMenuManager.instance.currentWorldNum))
			return;
		
		if (!_isViewChanging)
		{	
			if (!_isInFadeNow)
				StopAllCoroutines();
			
			_multiTouchZoomCoef = MULTI_TOUCH_ZOOM_COEF;
		}
	}
	
	private void MultiTouchMovedHandler(iPhoneTouch t1, iPhoneTouch t2)
	{
		if (MainMenuManager.instance.currentWorldNum > 0 
			&& !PlayerProfile.IsWorldUnlocked(MainMenuManager.instance.currentWorldNum))
			return;
		
		if (!_isViewChanging)
		{	
			// Spreading fingers give a positive value, which lowers z and brings the camera
			// closer.
			float firstLength = Vector2.Distance(t1.prevPosition, t2.prevPosition);
			float secondLength = Vector2.Distance(t1.position, t2.position);
			_multiTouchValue = secondLength - firstLength;

			float znextPos = transform.position.z - _multiTouchValue * _multiTouchZoomCoef;
			// Beyond either z limit the zoom is damped. For example, overshooting to z = 540
			// halves the factor, and the step is recomputed with it.
			if (znextPos < Z_POS_ZOOM_MAX)
			{
				_multiTouchZoomCoef = MULTI_TOUCH_ZOOM_COEF / (1f + (Z_POS_ZOOM_MAX - znextPos) * 0.1f);
				znextPos = transform.position.z - _multiTouchValue * _multiTouchZoomCoef;
			}
			else if (znextPos > Z_POS_REMOTENESS)
			{
				_multiTouchZoomCoef = MULTI_TOUCH_ZOOM_COEF / (1f + (znextPos - Z_POS_REMOTENESS) * 0.1f);
				znextPos = transform.position.z - _multiTouchValue * _multiTouchZoomCoef;
			}
			else
			{
				_multiTouchZoomCoef = MULTI_TOUCH_ZOOM_COEF;
			}
			
			Vector3 pos = transform.position;
			pos.z = znextPos;
			transform.position = pos;
		}
	}
	
	private void MultiTouchEndedHandler()
	{
		if (MainMenuManager.instance.currentWorldNum > 0 
			&& !PlayerProfile.IsWorldUnlocked(MainMenuManager.instance.currentWorldNum))
			return;
		
		if (!_isViewChanging)
		{
			if (!_isInFadeNow)
				StopAllCoroutines();
			
			if (_isWorldView)
			{
				// In world view, a pinch that was spreading on its last frame completes the zoom
				// into the world. Otherwise the camera returns to the world-view position. At
				// exactly Z_POS_REMOTENESS nothing starts.
				if (transform.position.z < Z_POS_REMOTENESS)
				{
					if (_multiTouchValue > 0f)
					{
						StartCoroutine(ZoomIn(ZOOM_SPEED));
					}
					else
					{
						StartCoroutine(ZoomCloser());		
					}
				}
				else if (transform.position.z > Z_POS_REMOTENESS)
				{
					StartCoroutine(ZoomCloser());					
				}
			}
			else
			{
				// In local view, a closing pinch above local depth zooms out to world view. Any
				// other case returns z to Z_POS_ZOOM_MAX.
				if (transform.position.z > Z_POS_ZOOM_MAX)
				{
					if (_multiTouchValue < 0f)
					{
						StartCoroutine(ZoomOut());//"reduce touch
					}
					else
					{
						StartCoroutine(ZoomCloser());							
					}
				}
				else if (transform.position.z < Z_POS_ZOOM_MAX)
				{
					StartCoroutine(ZoomCloser());		
				}
			}
		}
	}
	
	/// <summary>
	/// When not zoomed, places the camera at the current world's remoteness for world view. When
	/// zoomed, the position is left as it is. The fade is skipped when CSCompleteWorld reports
	/// MOVE_N_OPEN.
	/// </summary>
	public void SetUp(bool zoommed)
	{
		MainMenuWorldItem world = MainMenuManager.instance.currentWorld;
		_isWorldView = !zoommed;
		if (_isWorldView)
			transform.position = world.remoteness;
		
		_oldWorldPos = world.remoteness.x;
		
		if (CSCompleteWorld.worldCompleted != OpenWorld.MOVE_N_OPEN)
			SetActualFade();
	}	
	
	/// <summary>
	/// Starts in local view over the given level item, clamped into the bounds of MainMenuManager's
	/// current world.
	/// </summary>
	public void SetUp(int world, int level)
	{
		MainMenuWorldItem currentWorld = MainMenuManager.instance.currentWorld;
		_isWorldView = false;
		Vector3 newPos = MainMenuManager.instance[world][level].transform.position;
		transform.position = ClampHitPoint(new Vector3(newPos.x, newPos.y, Z_POS_ZOOM_MAX));
		_oldWorldPos = currentWorld.remoteness.x;
		
		if (CSCompleteWorld.worldCompleted != OpenWorld.MOVE_N_OPEN)
			SetActualFade();
	}
	
	public void SetSkyFade(float value)
	{
		fadeRendererSky.material.SetFloat("_Trans", value);
		skyStarsRenderer.material.SetFloat("_Trans", value);
	}
	
	/// <summary>
	/// Applies to every world item MainMenuManager enumerates, not only the current one.
	/// </summary>
	public void SetStuffFade (float value)
	{
		foreach (MainMenuWorldItem wItem in MainMenuManager.instance)
		{
			wItem.SetStuffFade(value);
		}
	}
	
	public void SetActualFade()
	{
		// A world that is not yet full is dark and shows comets.
		bool isDark = !PlayerProfile.IsWorldFull(MainMenuManager.instance.currentWorldNum);
		SetSkyFade(isDark ? SKY_DARK_VALUE : SKY_LIGHT_VALUE);
		SetStuffFade(isDark ? STUFF_DARK_VALUE : STUFF_LIGHT_VALUE);
		comets.SetActive(isDark);
	}
	
	#region PublicMethods
	
	/// <summary>
	/// Public zoom-out. It is ignored when already in world view or during a transition.
	/// </summary>
	public void OutZoom()
	{
		if (!_isWorldView && !_isViewChanging)
		{
			if (!_isInFadeNow)
				StopAllCoroutines();
			
			StartCoroutine(ZoomOut());
		}
	}
	
	/// <summary>
	/// Input is turned off and is not re-enabled here, because FadeDown ends by loading another
	/// scene.
	/// </summary>
	public void UnloadWithFade(SceneType sceneType = SceneType.LEVEL)
	{
		InputManager.instance.SetEnable(false);
		StartCoroutine(FadeDown(sceneType));
	}
	
	public void MoveTo(int world)
	{
		int lastWorld = MainMenuManager.instance.currentWorldNum;
		if (lastWorld != world)
		{	
			MenuGUI.instance.Hide();
			
			// The fade is animated only when exactly one of the two worlds is full.
			_needFade = !(PlayerProfile.IsWorldFull(lastWorld)
						== PlayerProfile.IsWorldFull(world));
			
			_oldWorldPos = MainMenuManager.instance.currentWorld.remoteness.x;
			
			MainMenuManager.instance.currentWorld.SwitchLevelsOff();
			MainMenuManager.instance.SetCurrentWorld(world);
			MainMenuManager.instance.currentWorld.SwitchLevelsOn();
			// Speed grows with the number of worlds crossed, so a longer jump is covered
			// proportionally faster.
			StartCoroutine(MoveToWorldPoint(WORLD_SCROLL_SPEED * Mathf.Abs(lastWorld - world)));
		}
	}
	
	public void MoveToNext()
	{
		Move(1);
	}
	
	public void MoveToPrev()
	{
		Move(-1);
	}
	
	public void ZoomToCurrent()
	{
		// Zooms only when viewing the world of the player's current level and the game is not
		// finished. Otherwise the menu is shown.
		if (MainMenuManager.instance.currentWorldNum == PlayerProfile.currentLevel.Key && !PlayerProfile.isGameDone)
		{
			if (MainMenuManager.instance.currentWorldNum > 0 && !PlayerProfile.IsWorldUnlocked(MainMenuManager.instance.currentWorldNum))
			{
				
				MenuGUI.instance.Show();
				return;
			}

			Vector3 direction;
			MainMenuLevelItem item;
			// The target is item 24 for a completed world. Otherwise it is the item just after the
			// completed levels; for example, 3 completed levels give item 3.
			if (PlayerProfile.isCurrentWorldCompleted)
			{
				item = MainMenuManager.instance.currentWorld[24];
			}
			else
			{
				item = MainMenuManager.instance.currentWorld[PlayerProfile.completedLevelsForCurrentWorld.Length];
			}

			Vector3 direct = item.transform.position;
			direct.z = Z_POS_ZOOM_MAX; 
			
			direction = (ClampHitPoint(direct) - transform.position).normalized;
			// Zooms at half the normal speed.
			StartCoroutine(ZoomIn(ZOOM_SPEED * 0.5f, direction));
			MenuGUI.instance.Hide();
		}
		else
		{
			MenuGUI.instance.Show();
		}
	}
	
	#endregion
	
	#region coroutines
	
	/// <summary>
	/// Slides along x at constant speed toward the current world and flags a transition. It ends on
	/// the first frame whose travel exceeds the starting distance, then snaps exactly onto
	/// remoteness, applies the final fade if needed and shows the menu.
	/// </summary>
	private IEnumerator MoveToWorldPoint(float speed, bool changeWorld = true)
	{
		MenuGUI.instance.Hide();
		MainMenuWorldItem curWorld = MainMenuManager.instance.currentWorld;
		
		_isViewChanging = true;		
	
		if (changeWorld)
		{
			// changeWorld only decides whether the slide sound plays.
			SoundManager.PlaySound("WSlide", false);
		}
	
		float dist = Mathf.Abs(curWorld.remoteness.x - transform.position.x);
		float xPos = transform.position.x;
		
		float shift;
		if (transform.position.x > curWorld.remoteness.x)
		{
			shift = -speed;
		}
		else
		{
			shift = speed;
		}
		
		while (true)
		{	
			Vector3 newPos = transform.position;
			newPos.x += shift * Time.deltaTime;
			transform.position = newPos;
			
			// When _needFade is set, the sky fade tracks progress every frame.
			UpdateSkyFadeRoutine();
			
			if (dist < Mathf.Abs(transform.position.x - xPos))
			{
				transform.position = curWorld.remoteness;
				_isViewChanging = false;
				_oldWorldPos = curWorld.remoteness.x;
				
				if (_needFade)
					SetActualFade();
				
				MenuGUI.instance.Show();
				
				yield break;
			}
			else
			{
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Returns to the resting position for the current mode: the world's remoteness in world view,
	/// or local depth at the same x and y. Each frame adds a tenth of the initial offset, so the
	/// move takes about ten frames whatever the frame rate. It snaps to the target on the step that
	/// would overshoot.
	/// </summary>
	private IEnumerator ZoomCloser()
	{
		_isViewChanging = true;
		
		Vector3 startPos = transform.position;
		Vector3 nesPos;
		Vector3 dir;
		if (_isWorldView)
		{
			nesPos = MainMenuManager.instance.currentWorld.remoteness;
			dir = MainMenuManager.instance.currentWorld.remoteness - startPos;
		}
		else
		{
			nesPos = transform.position;
			nesPos.z = Z_POS_ZOOM_MAX;
			dir = nesPos - startPos;
		}
		float nesPath = dir.magnitude;
		
		while (true)
		{
			Vector3 newPos = transform.position + dir * 0.1f;
			if ((startPos - newPos).magnitude > nesPath)
			{
				transform.position = nesPos;
				_isViewChanging = false;
				yield break;
			}
			
			transform.position = newPos;
			yield return null;
		}
	}
	
	/// <summary>
	/// Dives toward local depth and hides the world's disObject. A zero direction means straight
	/// along -z; otherwise the unit direction is scaled to speed. It finishes when z passes
	/// Z_POS_ZOOM_MAX, clamps z to that value and switches to local view.
	/// </summary>
	private IEnumerator ZoomIn(float speed, Vector3 direction = default(Vector3))
	{
		MenuGUI.instance.Hide();
		
		_isViewChanging = true;
		
		if (MainMenuManager.instance.currentWorld.disObject != null)
		{
			MainMenuManager.instance.currentWorld.disObject.SetActive(false);
		}
		
		SoundManager.PlaySound("ZoomIn", false);
		
		if (direction == Vector3.zero)
		{
			direction = new Vector3(0f, 0f, -speed); 
		}
		else
		{
			direction *= speed;
		}
		
		while (true)
		{				
			transform.position += direction * Time.deltaTime;
		

			if (transform.position.z < Z_POS_ZOOM_MAX)
			{
				transform.position = new Vector3(transform.position.x, transform.position.y, Z_POS_ZOOM_MAX);
				_isWorldView = false;
				_isViewChanging = false;
				MenuGUI.instance.Show();
				yield break;
			}
			else
			{
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Flies toward the current world's remoteness at ZOOM_SPEED and shows disObject again. Once z
	/// passes Z_POS_REMOTENESS, it snaps there and switches to world view.
	/// </summary>
	private IEnumerator ZoomOut()
	{
		MenuGUI.instance.Hide();
		
		_isViewChanging = true;
		
		if (MainMenuManager.instance.currentWorld.disObject != null)
		{
			MainMenuManager.instance.currentWorld.disObject.SetActive(true);
		}

		SoundManager.PlaySound("ZoomOut", false);
		
		Vector3 dir = (MainMenuManager.instance.currentWorld.remoteness - transform.position).normalized;
		
		while (true)
		{				
			transform.position += dir * ZOOM_SPEED * Time.deltaTime;
			
			if (transform.position.z > Z_POS_REMOTENESS)
			{
				transform.position = MainMenuManager.instance.currentWorld.remoteness;
				_isWorldView = true;
				_isViewChanging = false;
				MenuGUI.instance.Show();
				yield break;
			}
			else
			{
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Continues the last drag after release. Each frame adds _lastDelta times a factor that falls
	/// linearly from INERTIA_SPEED_FACTOR to zero over _smoothMoveTime seconds; with 0.7 s, the
	/// factor at t = 0.35 is 0.05. On x the limits are inverted: x is inside when right ≤ x ≤ left.
	/// </summary>
	private IEnumerator MoveInertion()
	{		
		Vector3 startPos = transform.position;
		bool xInBounds = IsInBoundsX(startPos.x);
		bool yInBounds = IsInBoundsY(startPos.y);
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		
		if (xInBounds && yInBounds)
		{
			float t = 0f;
			while (t < _smoothMoveTime)
			{
				float factor = (1f - t/_smoothMoveTime) * INERTIA_SPEED_FACTOR;

				Vector3 newPos = transform.position;
				newPos.x += _lastDelta.x * factor;
				newPos.y -= _lastDelta.y * factor;
				
				// The position is clamped to the bounds. The glide stops early only when both axes
				// were clamped on this frame.
				transform.position = ClampLocalPosotion(newPos);
				if (!Mathf.Approximately(newPos.x, transform.position.x) &&
					!Mathf.Approximately(newPos.y, transform.position.y))
				{
					yield break;
				}
							
				yield return null;
				
				t += Time.smoothDeltaTime;
			}
		}
		else
		{
			if (!xInBounds && !yInBounds)
			{
				// Outside on both axes: no glide, just a snap-back.
				StartCoroutine(MoveBackLocal());
			}
			else if (!xInBounds)
			{
				// If the glide would carry x further out, it is replaced by a push back toward the
				// edge at half the overshoot. For example, x = -110 with right = -100 gives a
				// delta of 5.
				if (startPos.x < bounds.right && _lastDelta.x <= 0f)
				{
					_lastDelta.x = (bounds.right - startPos.x) * 0.5f;
				}
				else if (startPos.x > bounds.left && _lastDelta.x >= 0f)
				{
					_lastDelta.x = -(startPos.x - bounds.left) * 0.5f;
				}
				
				bool xDirReseted = false;
				float t = 0f;
				while (t < _smoothMoveTime)
				{
					float factor = (1f - t/_smoothMoveTime) * INERTIA_SPEED_FACTOR;

					Vector3 newPos = transform.position;
					newPos.x += _lastDelta.x * factor;
					newPos.y -= _lastDelta.y * factor;
					
					// If y leaves the bounds during the glide, the position is clamped when x is
					// inside, or a snap-back starts otherwise, and the glide ends.
					if (!IsInBoundsY(newPos.y))
					{	
						if (IsInBoundsX(newPos.x))
						{
							transform.position = ClampLocalPosotion(newPos);
						}
						else
						{
							StartCoroutine(MoveBackLocal());
						}
						yield break;
					}
					else
					{
						// Once x is back inside, x motion stops so only y keeps gliding.
						if (!xDirReseted && IsInBoundsX(newPos.x))
						{
							xDirReseted = true;
							_lastDelta.x = 0f;
						}
					}
					
					transform.position = newPos;
								
					yield return null;
					
					t += Time.smoothDeltaTime;
				}
				// If x is still outside when the glide runs out, the camera snaps back.
				if (!IsInBoundsX(transform.position.x))
				{
					StartCoroutine(MoveBackLocal());	
				}
			}
			else if (!yInBounds)
			{
				// Same handling for y, where y decreases by the delta. For example, y 5 units
				// below bottom gives a delta of -2.5, which raises y.
				if (startPos.y < bounds.bottom && _lastDelta.y >= 0f)
				{
					_lastDelta.y = -(bounds.bottom - startPos.y) * 0.5f;
				}
				else if (startPos.y > bounds.top && _lastDelta.y <= 0f)
				{
					_lastDelta.y = (startPos.y - bounds.top) * 0.5f;
				}
				
				bool yDirReseted = false;

				float t = 0f;
				while (t < _smoothMoveTime)
				{
					float factor = (1f - t/_smoothMoveTime) * INERTIA_SPEED_FACTOR;
					
					Vector3 newPos = transform.position;
					newPos.x += _lastDelta.x * factor;
					newPos.y -= _lastDelta.y * factor;
					
					if (!IsInBoundsX(newPos.x))
					{
						if (IsInBoundsY(newPos.y))
						{
							transform.position = ClampLocalPosotion(newPos);
						}
						else
						{
							StartCoroutine(MoveBackLocal());
						}	
						yield break;
					}
					else
					{
						if (!yDirReseted && IsInBoundsY(newPos.y))
						{
							yDirReseted = true;
							_lastDelta.y = 0f;
						}
					}
					transform.position = newPos;
								
					yield return null;
					
					t += Time.smoothDeltaTime;
				}
				if (!IsInBoundsY(transform.position.y))
				{
					StartCoroutine(MoveBackLocal());	
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the camera to the nearest point inside the bounds and brings z back to local depth.
	/// Velocity is constant and proportional to the offset, so the move stops once its travel
	/// reaches the offset length.
	/// </summary>
	private IEnumerator MoveBackLocal()
	{
		Vector3 backPos = new Vector3(0f, 0f, Z_POS_ZOOM_MAX);
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		if (transform.position.x > bounds.left)
		{
			backPos.x = bounds.left;
		}
		else if (transform.position.x < bounds.right)
		{
			backPos.x = bounds.right;
		}
		else
		{
			backPos.x = transform.position.x;
		}
		
		if (transform.position.y > bounds.top)
		{
			backPos.y = bounds.top;
		}
		else if (transform.position.y < bounds.bottom)
		{
			backPos.y = bounds.bottom;
		}
		else
		{
			backPos.y = transform.position.y;
		}
				
		Vector3 firstPos = transform.position;
		
		Vector3 backDir = backPos - firstPos; 
		float finalLength = backDir.magnitude;
		Vector3 delta = backDir.normalized * LOCAL_BACK_SPEED_FACTOR * finalLength;//скорость прямопропорциональна растоянию
		
		while ((transform.position - firstPos).magnitude < finalLength)
		{
			transform.position += delta * Time.deltaTime;
			yield return null;
		}
	}
	
	private IEnumerator MoveBackWorld()
	{
		// Velocity is proportional to the remaining offset from _oldWorldPos and is recomputed
		// every frame, so the motion eases out. It stops as soon as x is back within
		// [lastWorld.remoteness.x, 0], not at _oldWorldPos; within a unit of _oldWorldPos it snaps
		// there, since the easing alone never reaches a target on that boundary.
		float factor = (_oldWorldPos - transform.position.x) * WORLD_BACK_SCROLL_SPEED;
		
		while (transform.position.x > 0f || transform.position.x < MainMenuManager.instance.lastWorld.remoteness.x)
		{
			transform.position += new Vector3(factor * Time.deltaTime, 0f, 0f);
			if (Mathf.Abs(_oldWorldPos - transform.position.x) < 1f)
			{
				transform.position = new Vector3(_oldWorldPos, transform.position.y, transform.position.z);
			}
			
			factor = (_oldWorldPos - transform.position.x) * WORLD_BACK_SCROLL_SPEED;
			
			yield return null;
		}
	}
	
	#endregion
	
	#region Fade
	
	/// <summary>
	/// While true, gesture handlers leave coroutines running so the fade is not cut off.
	/// </summary>
	private bool _isInFadeNow;
	public bool isInFadeNow {get{return _isInFadeNow;}}
	/// <summary>
	/// Lowers the black overlay's alpha from 1 to 0 over about a second, then hides the overlay and
	/// shows labelCamera. Input is re-enabled and the rate popup checked only when CSCompleteWorld
	/// reports SHOW_COMPLETE.
	/// </summary>
	private IEnumerator FadeUp()
	{
		_isInFadeNow = true;
		
		fadeRenderer.gameObject.SetActive(true);
		float alpha = 1f;
		while (true)
		{
			if (alpha > 0f)
			{
				fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
				yield return null;
			}
			else
			{
				fadeRenderer.gameObject.SetActive(false);
				
				if (CSCompleteWorld.worldCompleted == OpenWorld.SHOW_COMPLETE)
				{
					InputManager.instance.SetEnable(true);
					RateManager.instance.CheckRatePopup();
				}
				labelCamera.SetActive(true);
				
				_isInFadeNow = false;
				yield break;
			}
			
			alpha -= Time.deltaTime * FADE_SPEED;
		}
	}
	
	/// <summary>
	/// Raises the overlay alpha to 1 while blocking gestures, with the sun flare and labelCamera
	/// off, then loads the next scene. Most scene types load through SceneLoader; OPENING loads by
	/// the name CSOpening.
	/// </summary>
	private IEnumerator FadeDown(SceneType sceneType = SceneType.LEVEL)
	{
		_isInFadeNow = true;
		_isViewChanging = true;
		
		// Выключаем солнечный зайчик
		MainMenuWorldItem currWorld = MainMenuManager.instance.currentWorld;
		LensFlare sunFlare = currWorld.mainSun.GetComponent<LensFlare>();
		if (sunFlare)
			sunFlare.enabled = false;
		
		labelCamera.SetActive(false);
		
		fadeRenderer.gameObject.SetActive(true);
		float alpha = 0f;
		while (true)
		{
			if (alpha < 1f)
			{
				fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
				
				yield return null;
			}
			else
			{				
				// Alpha may have passed 1, so it is set to exactly 1 before loading.
				fadeRenderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 1f));
				
				if (sceneType != SceneType.OPENING)
				{
					SceneLoader.LoadScene(sceneType);
				}
				else
				{
					Application.LoadLevel("CSOpening");
				}
				
				_isInFadeNow = false;
				yield break;
			}
			
			alpha += Time.deltaTime * FADE_SPEED;
		}
	}
	
	#endregion
	
	#region Tools
	
	/// <summary>
	/// Horizontal distance between two world items, given by index.
	/// </summary>
	public static float GetWorldDistance(int world1, int world2)
	{
		return Mathf.Abs(MainMenuManager.instance[world1].transform.position.x - MainMenuManager.instance[world2].transform.position.x);
	}
	
	/// <summary>
	/// Steps the current world by direct and slides there at single-world speed. It sets _needFade
	/// when the two worlds differ in fullness.
	/// </summary>
	private void Move(int direct)
	{
		MenuGUI.instance.Hide();
		
		int lastWorld = MainMenuManager.instance.currentWorldNum;
		
		_needFade = !(PlayerProfile.IsWorldFull(lastWorld)
					== PlayerProfile.IsWorldFull(lastWorld + direct));
		
		_oldWorldPos = MainMenuManager.instance.currentWorld.remoteness.x;
		
		MainMenuManager.instance.currentWorld.SwitchLevelsOff();
		MainMenuManager.instance.SetCurrentWorld(MainMenuManager.instance.currentWorldNum + direct);
		MainMenuManager.instance.currentWorld.SwitchLevelsOn();
		StartCoroutine(MoveToWorldPoint(WORLD_SCROLL_SPEED));
	}

	/// <summary>
	/// Runs during a world-view drag, where a positive offset means moving toward the next world.
	/// The fade fraction is the offset over the exact gap to that neighbour: 30 units of a 300-unit
	/// gap gives 0.1, so sky 0.1 and stuff 0.08. It also records _needFade for the slide that
	/// follows.
	/// </summary>
	private void UpdateSkyFadeTouch()
	{
		float diofWPos = _oldWorldPos - transform.position.x;
		
		MainMenuWorldItem currWorldItem = MainMenuManager.instance.currentWorld;
		// next and prev are Unity objects tested for existence. At a row end no fade is computed
		// and _needFade is cleared.
		if (diofWPos > 0f && currWorldItem.next)
		{
			_needFade = !(PlayerProfile.IsWorldFull(currWorldItem.number)
					== PlayerProfile.IsWorldFull(currWorldItem.next.number));	
			
			if (_needFade)
			{
				float diofPercent = diofWPos / GetWorldDistance(currWorldItem.number, currWorldItem.next.number);
				
				SetSkyFade(Mathf.Lerp(SKY_LIGHT_VALUE, SKY_DARK_VALUE, diofPercent));
				SetStuffFade(Mathf.Lerp(STUFF_LIGHT_VALUE, STUFF_DARK_VALUE, diofPercent));
			}
		}
		else if (diofWPos < 0f && currWorldItem.prev)
		{
			_needFade = !(PlayerProfile.IsWorldFull(currWorldItem.number)
					== PlayerProfile.IsWorldFull(currWorldItem.prev.number));	
				
			if (_needFade)
			{
				float diofPercent = -diofWPos / GetWorldDistance(currWorldItem.number, currWorldItem.prev.number);
				
				SetSkyFade(Mathf.Lerp(SKY_DARK_VALUE, SKY_LIGHT_VALUE, diofPercent));
				SetStuffFade(Mathf.Lerp(STUFF_DARK_VALUE, STUFF_LIGHT_VALUE, diofPercent));
			}
		}
		else
		{
			_needFade = false;
		}
	}
	
	/// <summary>
	/// Fade used during slides. It divides by approximateWorldDistance instead of the exact
	/// neighbour gap and acts only when _needFade was set beforehand. Mathf.Lerp clamps the
	/// fraction, so a jump over several worlds stops at the end value.
	/// </summary>
	private void UpdateSkyFadeRoutine()
	{
		float diofWPos = _oldWorldPos - transform.position.x;
		
		if (_needFade)
		{		
			if (diofWPos > 0f)
			{
				float diofPercent = diofWPos / approximateWorldDistance;
				
				SetSkyFade(Mathf.Lerp(SKY_LIGHT_VALUE, SKY_DARK_VALUE, diofPercent));
				SetStuffFade(Mathf.Lerp(STUFF_LIGHT_VALUE, STUFF_DARK_VALUE, diofPercent));
			}
			else if (diofWPos < 0f)
			{
				float diofPercent = -diofWPos / approximateWorldDistance;
				
				SetSkyFade(Mathf.Lerp(SKY_DARK_VALUE, SKY_LIGHT_VALUE, diofPercent));
				SetStuffFade(Mathf.Lerp(STUFF_DARK_VALUE, STUFF_LIGHT_VALUE, diofPercent));
			}
		}
	}

	#region ClampPosition

	/// <summary>
	/// Clamps x between right (the minimum) and left (the maximum), and y between bottom and top.
	/// </summary>
	private Vector3 ClampHitPoint(Vector3 value)
	{
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		if (value.x > bounds.left)
		{
			value.x = bounds.left;
		}
		else if (value.x < bounds.right)
		{
			value.x = bounds.right;
		}
		
		if (value.y < bounds.bottom)
		{
			value.y = bounds.bottom;
		}
		else if (value.y > bounds.top)
		{
			value.y = bounds.top;
		}
		
		return value;
	}

	/// <summary>
	/// Sets the per-axis pan factors from how far value lies outside the bounds and reports whether
	/// either axis is outside. For example, 4 units past left gives LOCAL_TOUCH_COEF / 3.
	/// </summary>
	private bool ClampTouchFator(Vector3 value)
	{
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		
		float xDiof;
		if (value.x >= bounds.left)
			xDiof = value.x - bounds.left;
		else if (value.x <= bounds.right)
			xDiof = bounds.right - value.x;
		else
			xDiof = 0f;
		
		float yDiof;
		if (value.y <= bounds.bottom)
			yDiof = bounds.bottom - value.y;
		else if (value.y >= bounds.top)
			yDiof = value.y - bounds.top;
		else
			yDiof = 0f;
		
		bool result = false;
		if (xDiof > 0f)
		{
			_xLocalTouchCoef = LOCAL_TOUCH_COEF / (1f + xDiof * 0.5f);
			
			result = true;
		}
		else
		{
			_xLocalTouchCoef = LOCAL_TOUCH_COEF;
		}
		
		if (yDiof > 0f)
		{
			_yLocalTouchCoef = LOCAL_TOUCH_COEF / (1f + yDiof * 0.5f);
			
			result = true;
		}
		else
		{
			_yLocalTouchCoef = LOCAL_TOUCH_COEF;
		}
		
		return result;
	}
	
	/// <summary>
	/// Same clamping as ClampHitPoint, applied to glide positions.
	/// </summary>
	private Vector3 ClampLocalPosotion(Vector3 value)
	{
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		if (value.x > bounds.left)
		{
			value.x = bounds.left;
		}
		else if (value.x < bounds.right)
		{
			value.x = bounds.right;
		}
		
		if (value.y < bounds.bottom)
		{
			value.y = bounds.bottom;
		}
		else if (value.y > bounds.top)
		{
			value.y = bounds.top;
		}
		
		return value;
	}

	/// <summary>
	/// Inclusive test on both axes, with the same inverted x limits.
	/// </summary>
	private bool IsInBounds(Vector3 value)
	{
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		return value.x <= bounds.left && value.x >= bounds.right && value.y >= bounds.bottom && value.y <= bounds.top;
	}

	private bool IsInBoundsY(float y)
	{
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		return y >= bounds.bottom && y <= bounds.top;
	}

	private bool IsInBoundsX(float x)
	{
		CameraBounds bounds = MainMenuManager.instance.currentWorld.bounds;
		return x <= bounds.left && x >= bounds.right;
	}
	
	#endregion ClampPosition
	#endregion Tools
}
