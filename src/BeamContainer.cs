using UnityEngine;

/// <summary>
/// One beam of a stored level solution: the points of its path.
/// </summary>
public class BeamContainer {
	public Vector3[] shapes;
}
