/// <summary>
/// A mirror that reflects the beams it receives.
/// </summary>
public class MirrorObject : BeamReciever {
}
