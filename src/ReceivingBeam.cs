using UnityEngine;

/// <summary>
/// The extra collider of an ice or dark beam, which other beams can hit: it stops them and
/// follows its beam's collider. It sits on the layer of what only ice and dark beams hit.
/// </summary>
public class ReceivingBeam : BeamReciever {
	private BeamType _type;
	private BeamObject _beam;

	/// <summary>
	/// Beams that hit this collider take the type of the beam it belongs to.
	/// </summary>
	public override LevelObjectTypes objectType {
		get {
			return _type == BeamType.DARK ? LevelObjectTypes.SPOTLIGHT_DARK : LevelObjectTypes.SPOTLIGHT_ICE;
		}
	}

	public void SetUp(BeamType type, BeamObject beam) {
		_type = type;
		_beam = beam;
		gameObject.layer = LayerMask.NameToLayer("BeamActive");
		BeamRecieverHolder holder = GetComponent<BeamRecieverHolder>();
		if (holder == null) {
			holder = gameObject.AddComponent<BeamRecieverHolder>();
		}
		holder.reciever = this;
	}

	/// <summary>
	/// A beam that meets an ice or dark beam makes that beam cast again, so both settle.
	/// </summary>
	public override void StartBeam(BeamObject beam) {
		if (_beam != null && _beam != beam) {
			_beam.Act();
		}
	}
}
