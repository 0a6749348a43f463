using UnityEngine;

/// <summary>
/// Releases fireflies from the level's firefly button and reports when one reaches its zone.
/// Pressing the button spends one firefly of energy and sends a firefly (the prefab
/// Prefabs/Firefly) from the button; it follows the finger and, let go over the zone, does its
/// work there. One firefly flies at a time.
/// </summary>
public class FireflySpawner : CustomBehaviour {
	private const string FIREFLY_PREFAB = "Prefabs/Firefly";
	private const float RAY_HEIGHT = 1000f;

	public Collider zoneCollider;

	private FireflyController _firefly;
	private bool _isCarrying;

	public event System.Action<FireflyController> FireflyEnable_Event;
	public event System.Action MoveToZone_Event;

	void Start() {
		SingleScript<GameGUI>.instance.SetFireflySpawner(this);
	}

	void OnDestroy() {
		StopCarrying();
	}

	public void OnTouch() {
		if (_firefly != null || FireflyManager.instance.energy <= 0) {
			return;
		}
		FireflyManager.IncreaseWasted(1);
		GameObject go = (GameObject)Instantiate(Resources.Load(FIREFLY_PREFAB), transform.position, Quaternion.identity);
		_firefly = go.GetComponent<FireflyController>();
		_isCarrying = true;
		SingleScript<InputManager>.instance.TouchMoved_Event += CarryHandler;
		if (FireflyEnable_Event != null) {
			FireflyEnable_Event(_firefly);
		}
	}

	public void OnTouchUp() {
		if (!_isCarrying) {
			return;
		}
		StopCarrying();
		bool inZone = IsInZone(_firefly.transform.position);
		if (!inZone) {
			Destroy(_firefly.gameObject);
		} else if (MoveToZone_Event != null) {
			MoveToZone_Event();
		}
	}

	private void CarryHandler(iPhoneTouch t) {
		if (_firefly != null) {
			_firefly.OnTouchMoved(t, true);
		}
	}

	private void StopCarrying() {
		if (_isCarrying && !SingleScript<InputManager>.isNull && SingleScript<InputManager>.instance != null) {
			SingleScript<InputManager>.instance.TouchMoved_Event -= CarryHandler;
		}
		_isCarrying = false;
	}

	/// <summary>
	/// The zone is the collider a ray straight down through the point meets.
	/// </summary>
	private bool IsInZone(Vector3 point) {
		if (zoneCollider == null || !zoneCollider.enabled) {
			return false;
		}
		RaycastHit hit;
		Vector3 from = new Vector3(point.x, RAY_HEIGHT, point.z);
		return Physics.Raycast(from, new Vector3(0f, -1f, 0f), out hit, float.PositiveInfinity, 1 << zoneCollider.gameObject.layer) && hit.collider == zoneCollider;
	}
}
