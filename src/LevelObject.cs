using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the level's objects: their state, control, batching and activation.
/// An activation starts (the state becomes ACTIVATED and OnStartActivation runs) and completes
/// after ACTIVATION_TIME unless it is broken first; the first completion calls OnActivateFirst,
/// and every completion raises ActivationCompleteEvent. Breaking runs OnBreakActivation while the
/// state is still ACTIVATED and then returns it to DISCOVERED.
/// </summary>
public abstract class LevelObject : CustomBehaviour, IControlable {
	/// <summary>
	/// Seconds from the start of an activation to its completion.
	/// </summary>
	private const float ACTIVATION_TIME = 0.5f;

	public bool useBatching;
	public bool isColorDependent;
	public BeamColor dependColor;

	protected ControlProxy _controlProxy;
	protected RenderProxy _renderProxy;
	protected LevelObjectState _objectState = LevelObjectState.DISCOVERED;

	private bool _wasActivatedOnce;
	private int _activationTicket;

	public event System.Action ActivationCompleteEvent;

	public virtual LevelObjectTypes objectType { get { return default(LevelObjectTypes); } }

	public LevelObjectState objectState { get { return _objectState; } }

	public ControlProxy controlProxy { get { return _controlProxy; } }

	void Awake() {
		_controlProxy = GetComponent<ControlProxy>();
		_renderProxy = GetComponent<RenderProxy>();
		if (_controlProxy != null) {
			_controlProxy.ActivateControl_Event += ActivateControlHandler;
			_controlProxy.DeactivateControl_Event += DeactivateControlHandler;
		}
		if (useBatching && _renderProxy != null) {
			_renderProxy.PushToBatcher();
		}
		PostConstructObject();
	}

	void Start() {
		if (GameManager.instance != null) {
			GameManager.instance.LevelComplete_Event += OnLevelCompleteCallback;
		}
	}

	void OnDestroy() {
		if (!GameManager.isNull && GameManager.instance != null) {
			GameManager.instance.LevelComplete_Event -= OnLevelCompleteCallback;
		}
	}

	/// <summary>
	/// Runs once, when the object's first activation completes.
	/// </summary>
	public virtual void OnActivateFirst() {
	}

	/// <summary>
	/// Runs when the level is complete; an activation still running is left uncompleted.
	/// </summary>
	public virtual void OnLevelCompleteCallback() {
		_activationTicket++;
	}

	/// <summary>
	/// Runs at the end of Awake, once the proxies are known.
	/// </summary>
	protected virtual void PostConstructObject() {
	}

	protected virtual void OnStartActivation() {
	}

	protected virtual void OnBreakActivation() {
	}

	/// <summary>
	/// With startCounting the completion is counted from now; without it the caller starts it with
	/// ActivationStartEventWrapper.
	/// </summary>
	protected void StartActivation(bool startCounting = true) {
		_objectState = LevelObjectState.ACTIVATED;
		OnStartActivation();
		if (startCounting) {
			ActivationStartEventWrapper();
		}
	}

	protected void BreakActivation() {
		_activationTicket++;
		if (_objectState == LevelObjectState.ACTIVATED) {
			OnBreakActivation();
		}
		_objectState = LevelObjectState.DISCOVERED;
	}

	/// <summary>
	/// Starts counting the activation to its completion.
	/// </summary>
	protected void ActivationStartEventWrapper() {
		_activationTicket++;
		if (gameObject.activeInHierarchy) {
			StartCoroutine(ActivationRoutine(_activationTicket));
		}
	}

	/// <summary>
	/// The deactivation has begun: an activation still counting will not complete.
	/// </summary>
	protected void DeactivationStartEventWrapper() {
		_activationTicket++;
	}

	protected void DeactivateControlHandler(ControlType t) {
		if (useBatching && _renderProxy != null) {
			_renderProxy.PushToBatcher();
		}
	}

	private void ActivateControlHandler(ControlType t) {
		if (useBatching && _renderProxy != null) {
			_renderProxy.RemoveFromBatcher();
		}
	}

	private IEnumerator ActivationRoutine(int ticket) {
		yield return new WaitForSeconds(ACTIVATION_TIME);
		if (ticket == _activationTicket && _objectState == LevelObjectState.ACTIVATED) {
			CompleteActivation();
		}
	}

	private void CompleteActivation() {
		if (!_wasActivatedOnce) {
			_wasActivatedOnce = true;
			OnActivateFirst();
		}
		if (ActivationCompleteEvent != null) {
			ActivationCompleteEvent();
		}
	}
}
