/*
 * Scene singleton base. instance returns the stored object, or else the first T found in the
 * scene. InitialiseInstance lets the first caller claim the slot and returns whether it did.
 * Quitting clears the slot.
 */
using UnityEngine;

public abstract class SingleScript<T> : CustomBehaviour where T : SingleScript<T>
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				// When nothing is stored yet, the lookup searches the scene on each access until
				// an object is found.
				_instance = FindObjectOfType(typeof(T)) as T;
			}

			return _instance;
		}
	}

	public static bool isNull { get { return _instance == null; } }

	protected bool InitialiseInstance()
	{
		if (_instance == null)
		{
			_instance = this as T;
			return true;
		}
		return false;
	}

	protected virtual void OnApplicationQuit()
	{
		_instance = null;
	}
}
