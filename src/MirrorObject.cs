using UnityEngine;

/// <summary>
/// A mirror that reflects the beams it receives. Each beam that hits it gets a reflection: a copy
/// of the beam that starts at the hit point and leaves mirrored about the mirror's normal (its
/// forward axis in the horizontal plane). The reflection follows the beam while it moves and goes
/// when the beam leaves.
/// </summary>
public class MirrorObject : BeamReciever {
	/// <summary>
	/// The reflection starts this far out from the mirror's surface, so it does not hit the mirror
	/// itself.
	/// </summary>
	private const float SURFACE_OFFSET = 0.5f;

	/// <summary>
	/// Mirrors can be turned from the start; their reflections follow while they turn.
	/// </summary>
	protected override void PostConstructObject() {
		if (_controlProxy != null) {
			_controlProxy.activateByParent();
			_controlProxy.TouchMoved_Event += MovedHandler;
		}
	}

	public override void StartBeam(BeamObject beam) {
		if (beam.reflection == null) {
			BeamObject reflection = beam.CreateCopy(this);
			beam.SetRelations(reflection);
		}
		UpdateReflection(beam);
	}

	public override void ProcessBeam(BeamObject beam) {
		StartBeam(beam);
	}

	public override void ReleaseBeam(BeamObject beam) {
		beam.DestroyReflection();
	}

	private void MovedHandler(iPhoneTouch t) {
		foreach (BeamObject beam in _recievedBeams) {
			if (beam.reflection != null) {
				UpdateReflection(beam);
			}
		}
	}

	private void UpdateReflection(BeamObject beam) {
		Vector3 normal = transform.forward;
		normal.y = 0f;
		normal = normal.normalized;
		Vector3 incoming = beam.direction;
		incoming.y = 0f;
		Vector3 reflected = incoming - normal * (2f * Vector3.Dot(incoming, normal));
		Vector3 point = beam.currentHitInfo.point;
		Vector3 origin = new Vector3(point.x, BeamObject.HEIGHT_POSITION, point.z) + reflected.normalized * SURFACE_OFFSET;
		beam.reflection.SetOrigin(origin);
		beam.reflection.SetDirection(reflected);
		beam.reflection.Act();
	}
}
