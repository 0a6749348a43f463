/// <summary>
/// The selection mark shown on a touched object.
/// </summary>
public class SelectionProxy : CustomBehaviour {
}
