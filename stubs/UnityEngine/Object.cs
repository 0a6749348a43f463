// Stand-in for the Unity engine (not the engine itself): the base object with the engine's
// null rules for destroyed objects, Instantiate (clones a hierarchy and points the clone's
// fields at the clone), Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return exists != null; }

		/// <summary>
		/// Compares references only, so a destroyed object never equals null here; Unity's Equals,
		/// like its ==, treats a destroyed object as equal to null.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			// Any Object that is neither GameObject nor Component is marked destroyed at once
			// here; Unity delays every destruction until after the current Update loop.
			if (obj is GameObject) EngineLoop.destroyQueue.Add((GameObject)obj);
			else if (obj is Component) EngineLoop.componentDestroyQueue.Add((Component)obj);
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c)) return c;
				}
			}
			return null;
		}

		public static Object Instantiate(Object original)
		{
			return Instantiate(original, Vector3.zero, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, true);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, true);
		}

		static Object Instantiate(Object original, Vector3 position, Quaternion rotation, bool place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			// Anything that is neither GameObject nor Component, such as a Material, comes back as
			// the same object here; Unity returns a new copy.
			if (source == null) return original;

			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneHierarchy(source, null, map, pairs);
			clone.name = source.name + "(Clone)";
			if (place)
			{
				clone.transform.localPosition = position;
				clone.transform.localRotation = rotation;
			}
			else
			{
				clone.transform.localPosition = source.transform.position;
				clone.transform.localRotation = source.transform.rotation;
			}
			foreach (var pair in pairs)
			{
				CopySerialized(pair.Key, pair.Value, map);
			}
			EngineLoop.Created(clone);
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name, true);
			go.activeSelfValue = source.activeSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null) go.transform.SetParentLocal(parent);
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObjectValue = go;
				go.components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.children)
			{
				CloneHierarchy(child.gameObject, go.transform, map, pairs);
			}
			return go;
		}

		/// <summary>
		/// Engine components copy their whole state; script components copy the fields the engine
		/// serializes (public or [SerializeField]), with references into the cloned hierarchy
		/// pointed at the clones.
		/// </summary>
		static void CopySerialized(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine)
					{
						if (f.IsNotSerialized || f.IsInitOnly) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map, engine));
				}
			}
			if (to is Animation) ((Animation)to).CopyStates((Animation)from);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool engine)
		{
			if (value == null) return null;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (engine) return value;
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), map, false), i);
				return dst;
			}
			if (value is IList && type.IsGenericType)
			{
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) dst.Add(CopyValue(item, map, false));
				return dst;
			}
			// Other values, script-defined serializable classes included, are shared with the
			// original here; Unity gives the clone its own copies of such classes.
			return value;
		}
	}
}
