/// <summary>
/// One firefly on the level.
/// </summary>
public class FireflyController : CustomBehaviour {
	public event System.Action<bool> FireflyDisable_Event;
}
