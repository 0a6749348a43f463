/// <summary>
/// Puts an object's model into the static batch or takes it out.
/// </summary>
public class RenderProxy : CustomBehaviour {
	public void PushToBatcher() {
	}

	public void RemoveFromBatcher() {
	}
}
