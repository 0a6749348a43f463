using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swallows beams and sends them on from its centre along its forward axis; keeps an entry per
/// incoming beam, whose texture offset runs on while the beam is held.
/// </summary>
public class BlackHoleObject : BeamReciever {
	/// <summary>
	/// Texture lengths per second that the sent beam's texture runs.
	/// </summary>
	private const float UV_SPEED = 1f;

	public class BeamEntry {
		public float uvCurrentStart;
	}

	private Dictionary<BeamObject, BeamEntry> _entries = new Dictionary<BeamObject, BeamEntry>();

	public BeamEntry this[BeamObject beam] {
		get {
			BeamEntry entry;
			if (beam == null || !_entries.TryGetValue(beam, out entry)) {
				return new BeamEntry();
			}
			return entry;
		}
	}

	public override void StartBeam(BeamObject beam) {
		if (!_entries.ContainsKey(beam)) {
			_entries.Add(beam, new BeamEntry());
		}
		if (beam.reflection == null) {
			beam.SetRelations(beam.CreateCopy(this));
		}
		SendOn(beam);
	}

	public override void ProcessBeam(BeamObject beam) {
		if (beam.reflection != null) {
			SendOn(beam);
		}
	}

	public override void ReleaseBeam(BeamObject beam) {
		_entries.Remove(beam);
		beam.DestroyReflection();
	}

	void Update() {
		foreach (BeamEntry entry in _entries.Values) {
			entry.uvCurrentStart += UV_SPEED * Time.deltaTime;
		}
	}

	private void SendOn(BeamObject beam) {
		Transform from = transform;
		Vector3 dir = from.forward;
		dir.y = 0f;
		beam.reflection.SetOrigin(new Vector3(from.position.x, BeamObject.HEIGHT_POSITION, from.position.z));
		beam.reflection.SetDirection(dir);
		beam.reflection.Act();
	}
}
