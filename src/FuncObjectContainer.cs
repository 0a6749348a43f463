using UnityEngine;

/// <summary>
/// One object of a stored level solution: its type name, position and facing.
/// </summary>
public class FuncObjectContainer {
	public string objectType;
	public Vector3 position;
	public Vector3 forvard;
}
