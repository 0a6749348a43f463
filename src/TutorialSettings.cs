/// <summary>
/// Holds shared tutorial constants; remindTime is the number of seconds before a step's remind step
/// appears.
/// </summary>
public abstract class TutorialSettings {
	public const float remindTime = 3f;
}
