/// <summary>
/// The extra collider of an ice or dark beam, which other beams can hit.
/// </summary>
public class ReceivingBeam : BeamReciever {
	public void SetUp(BeamType type, BeamObject beam) {
	}
}
