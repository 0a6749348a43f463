// Stand-in for the Unity engine's Android bridge (not the engine, nor a device): Java objects
// are plain objects with fields and methods by name. The device has the player activity and a
// package manager listing the packages in installedPackages (none unless a test lists some).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		public readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();

		public AndroidJavaObject() { }

		/// <summary>A Java object holding one field, as a package's info holds its name.</summary>
		public AndroidJavaObject(string fieldName, object value) { fields[fieldName] = value; }

		public FieldType Get<FieldType>(string fieldName)
		{
			object v;
			return fields.TryGetValue(fieldName, out v) ? (FieldType)v : default(FieldType);
		}

		public FieldType GetStatic<FieldType>(string fieldName) { return Get<FieldType>(fieldName); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Func<object[], object> m;
			return methods.TryGetValue(methodName, out m) ? (ReturnType)m(args) : default(ReturnType);
		}

		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Call<ReturnType>(methodName, args); }

		public void CallStatic(string methodName, params object[] args) { Call<object>(methodName, args); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>The classes of the device by name; a class not listed has no fields and its calls do nothing.</summary>
		public static readonly Dictionary<string, AndroidJavaObject> classes = new Dictionary<string, AndroidJavaObject>();

		/// <summary>The package names installed on the device.</summary>
		public static readonly List<string> installedPackages = new List<string>();

		static AndroidJavaClass()
		{
			var list = new AndroidJavaObject();
			list.methods["size"] = a => installedPackages.Count;
			list.methods["get"] = a => new AndroidJavaObject("packageName", installedPackages[(int)a[0]]);
			var manager = new AndroidJavaObject();
			manager.methods["getInstalledPackages"] = a => list;
			var activity = new AndroidJavaObject();
			activity.methods["getPackageManager"] = a => manager;
			classes["com.unity3d.player.UnityPlayer"] = new AndroidJavaObject("currentActivity", activity);
		}

		public AndroidJavaClass(string className)
		{
			AndroidJavaObject statics;
			if (classes.TryGetValue(className, out statics))
			{
				foreach (var f in statics.fields) fields[f.Key] = f.Value;
				foreach (var m in statics.methods) methods[m.Key] = m.Value;
			}
		}
	}
}
