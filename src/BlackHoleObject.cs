/// <summary>
/// Swallows beams and sends them on; keeps an entry per incoming beam.
/// </summary>
public class BlackHoleObject : BeamReciever {
	public class BeamEntry {
		public float uvCurrentStart;
	}

	public BeamEntry this[BeamObject beam] {
		get { return null; }
	}
}
