using UnityEngine;

/// <summary>
/// Releases fireflies from the level's firefly button and reports when one reaches its zone.
/// Pressing the button spends one firefly of energy and sends a firefly (the prefab
/// Prefabs/Firefly) from the button; it follows the finger and, let go over the zone, does its
/// work there; let go elsewhere it stays, to be carried again. One firefly flies at a time.
/// </summary>
public class FireflySpawner : CustomBehaviour {
	private const string FIREFLY_PREFAB = "Prefabs/Firefly";

	public Collider zoneCollider;

	private FireflyController _firefly;
	private bool _isCarrying;

	public event System.Action<FireflyController> FireflyEnable_Event;
	public event System.Action MoveToZone_Event;

	void Start() {
		SingleScript<GameGUI>.instance.SetFireflySpawner(this);
	}

	public void OnTouch() {
		if (_firefly != null || FireflyManager.instance.energy <= 0) {
			return;
		}
		FireflyManager.IncreaseWasted(1);
		GameObject go = (GameObject)Instantiate(Resources.Load(FIREFLY_PREFAB), transform.position, Quaternion.identity);
		_firefly = go.GetComponent<FireflyController>();
		_isCarrying = true;
		SingleScript<InputManager>.instance.HandTouchTo(_firefly);
		if (FireflyEnable_Event != null) {
			FireflyEnable_Event(_firefly);
		}
	}

	public void OnTouchUp() {
		if (!_isCarrying) {
			return;
		}
		LetGo();
	}

	/// <summary>
	/// The firefly let go, from the button or carried again: over the zone it reaches the zone.
	/// </summary>
	public void LetGo() {
		_isCarrying = false;
		if (IsInZone(_firefly.transform.position) && MoveToZone_Event != null) {
			MoveToZone_Event();
		}
	}

	/// <summary>
	/// The zone is the box of the zone's collider, seen from above; it counts even while the
	/// collider is switched off (the firefly tutorial switches it off until the firefly is there).
	/// </summary>
	private bool IsInZone(Vector3 point) {
		BoxCollider box = zoneCollider as BoxCollider;
		if (box == null) {
			return false;
		}
		Vector3 local = box.transform.InverseTransformPoint(point) - box.center;
		return System.Math.Abs(local.x) <= box.size.x * 0.5f && System.Math.Abs(local.z) <= box.size.z * 0.5f;
	}
}
