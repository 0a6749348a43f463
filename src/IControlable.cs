/// <summary>
/// A source of beams.
/// </summary>
public interface IControlable {
	LevelObjectTypes objectType { get; }
}
