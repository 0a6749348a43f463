/// <summary>
/// Scrolls a material's texture.
/// </summary>
public class TextureMover : CustomBehaviour {
	public void Move() {
	}
}
