// Stand-in for the Unity engine (not the engine itself): game objects holding components,
// activation, and messages sent by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		readonly Transform _transform;

		public GameObject(string name) : this(name, false)
		{
			EngineLoop.Created(this);
		}

		internal GameObject(string name, bool internalCreate)
		{
			this.name = name;
			isAsset = EngineLoop.assetMode;
			_transform = new Transform();
			_transform.gameObjectValue = this;
			components.Add(_transform);
			tag = "Untagged";
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is accepted here, but Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, but Unity throws for a tag that is not defined in
		/// its tag list.
		/// </summary>
		public string tag { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfValue) return false;
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			var before = EngineLoop.ActiveBehaviours(this);
			activeSelfValue = value;
			var after = EngineLoop.ActiveBehaviours(this);
			foreach (MonoBehaviour b in before)
			{
				if (!after.Contains(b)) EngineLoop.Disabled(b);
			}
			foreach (MonoBehaviour b in after)
			{
				if (!before.Contains(b)) EngineLoop.Enabled(b);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.type) == null) AddComponent(req.type);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectValue = this;
			components.Add(c);
			c.OnAdded();
			if (c is MonoBehaviour && !isAsset && !EngineLoop.deferAwake && activeInHierarchy)
			{
				EngineLoop.Enabled((MonoBehaviour)c);
			}
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : class
		{
			var list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed) list.Add(c as T);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			if (!activeInHierarchy) return null;
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in _transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour && EngineLoop.Call((MonoBehaviour)c, methodName)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, SendMessageOptions.RequireReceiver);
		}

		/// <summary>Calls the method by name with the value on every script of the object.</summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour) EngineLoop.Call((MonoBehaviour)c, methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
