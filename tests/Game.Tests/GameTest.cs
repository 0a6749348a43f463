using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each starts from cleared saved preferences, an empty scene and the game's
/// and plugins' static state as at program start.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".json");
		File.Delete(PlayerPrefs.filePath);
		Restart();
	}

	static Dictionary<FieldInfo, object> _initial;

	/// <summary>As a restart of the program: the scene and every static go, the saved preferences stay.</summary>
	protected static void Restart()
	{
		EngineLoop.Reset();
		if (_initial == null)
		{
			_initial = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo f in StaticFields())
			{
				_initial[f] = Copy(f.GetValue(null));
			}
		}
		foreach (var itm in _initial)
		{
			if (!itm.Key.IsInitOnly)
			{
				itm.Key.SetValue(null, Copy(itm.Value));
			}
			else if (itm.Value is IList)
			{
				IList list = (IList)itm.Key.GetValue(null);
				list.Clear();
				foreach (object o in (IList)itm.Value) list.Add(o);
			}
		}
	}

	/// <summary>The static fields of the game's and the plugins' types, closed generic bases included.</summary>
	static IEnumerable<FieldInfo> StaticFields()
	{
		var types = new HashSet<Type> { typeof(SA_Singleton<GooglePlayConnection>), typeof(SA_Singleton<GooglePlayManager>) };
		foreach (Assembly asm in new[] { typeof(Preloader).Assembly, typeof(GooglePlayConnection).Assembly })
		{
			foreach (Type t in asm.GetTypes())
			{
				if (!t.ContainsGenericParameters) types.Add(t);
				for (Type b = t.BaseType; b != null; b = b.BaseType)
				{
					if (b.IsGenericType && !b.ContainsGenericParameters) types.Add(b);
				}
			}
		}
		foreach (Type t in types)
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsLiteral) yield return f;
			}
		}
	}

	/// <summary>Collections are copied so that what a test adds does not stay for the next.</summary>
	static object Copy(object value)
	{
		if ((value is IList || value is IDictionary) && !(value is Array))
		{
			object copy = Activator.CreateInstance(value.GetType());
			if (value is IList) foreach (object o in (IList)value) ((IList)copy).Add(o);
			else foreach (DictionaryEntry e in (IDictionary)value) ((IDictionary)copy).Add(e.Key, e.Value);
			return copy;
		}
		return value;
	}

	public void Dispose()
	{
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// Registers the plane prefab that the host's solution manager puts in each level, then runs
	/// the first scene as the host does, until the Preloader has chosen the next one.
	/// </summary>
	protected static string StartGame()
	{
		EngineLoop.Prefab("Prefabs/SolutionPlane", root => root.SetActive(false));
		Program.StartFirstScene();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName != null && Application.loadedLevelName != "Preloader"));
		return Application.loadedLevelName;
	}
}
