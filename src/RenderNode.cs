using UnityEngine;

/// <summary>
/// Base of the mesh nodes drawn for beams, halos and solution ghosts; each owns its game object.
/// </summary>
public abstract class RenderNode {
	public GameObject gameObject { get { return null; } }

	public void CleanUp() {
	}
}
