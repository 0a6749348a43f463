/// <summary>
/// The map camera's limits over one world. The camera looks back along -z, so x is mirrored:
/// left is the largest x it may reach and right the smallest.
/// </summary>
public class CameraBounds {
	public float left;
	public float right;
	public float top;
	public float bottom;
}
