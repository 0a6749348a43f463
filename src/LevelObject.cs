/// <summary>
/// Base of the level's objects: their state, control, batching and activation.
/// </summary>
public abstract class LevelObject : CustomBehaviour, IControlable {
	public bool useBatching;
	public bool isColorDependent;
	public BeamColor dependColor;

	protected ControlProxy _controlProxy;
	protected RenderProxy _renderProxy;
	protected LevelObjectState _objectState;

	public event System.Action ActivationCompleteEvent;

	public virtual LevelObjectTypes objectType { get { return default(LevelObjectTypes); } }

	public LevelObjectState objectState { get { return _objectState; } }

	public ControlProxy controlProxy { get { return _controlProxy; } }

	public virtual void OnActivateFirst() {
	}

	public virtual void OnLevelCompleteCallback() {
	}

	protected virtual void PostConstructObject() {
	}

	protected virtual void OnStartActivation() {
	}

	protected virtual void OnBreakActivation() {
	}

	protected void StartActivation(bool flag = true) {
	}

	protected void BreakActivation() {
	}

	protected void ActivationStartEventWrapper() {
	}

	protected void DeactivationStartEventWrapper() {
	}

	protected void DeactivateControlHandler(ControlType t) {
	}
}
