/// <summary>
/// A plain (not scene) singleton, created on the first use of instance.
/// </summary>
public class NonScriptableSingleton<T> where T : class, new() {
	private static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}
}
