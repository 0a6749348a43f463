/*
 * Lazy component singleton: the first read of Instance adds T to a GameObject named "S". Each T
 * gets its own object, created when first needed and kept across scene loads.
 */
using UnityEngine;
public abstract class SSingleton<T> : CustomBehaviour where T : SSingleton<T>
{
	private static T _instance;

	private static GameObject _go;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				if (_go == null)
				{
					_go = new GameObject ("S");
					DontDestroyOnLoad (_go);
				}
				_instance = _go.AddComponent<T>();
			}
            
			return _instance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return _instance != null;
		}
	}
}
