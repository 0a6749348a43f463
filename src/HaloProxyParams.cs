/// <summary>
/// A halo's sizes and the time it takes to glow up.
/// </summary>
public class HaloProxyParams {
	public float activationTime;
	public float activeSize;
	public float fullSize;
}
