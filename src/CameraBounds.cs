/// <summary>
/// The map camera's limits over one world.
/// </summary>
public class CameraBounds {
	public float left;
	public float right;
	public float top;
	public float bottom;
}
