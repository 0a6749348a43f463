/// <summary>
/// Reasons a failure popup can be shown for.
/// </summary>
public enum FailPopupTypes {
	SERV,
	FB,
	TWITTER,
	INET,
	G_P
}
