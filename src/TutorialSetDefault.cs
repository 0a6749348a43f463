/// <summary>
/// Tutorial set with only the base behaviour, for levels whose steps need no custom callbacks.
/// </summary>
public class TutorialSetDefault : TutorialSetBase {
}
