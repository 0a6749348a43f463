using UnityEngine;
using System.Collections.Generic;

public static class Extensions {
	/// <summary>
	/// Every descendant of t, depth first, without t itself.
	/// </summary>
	public static List<Transform> GetAllChildrenList(this Transform t) {
		var result = new List<Transform>();
		foreach (Transform child in t) {
			result.Add(child);
			result.AddRange(child.GetAllChildrenList());
		}
		return result;
	}

	public static Transform[] GetAllChildren(this Transform t) {
		return t.GetAllChildrenList().ToArray();
	}

	public static TweenPosition AdvancedTweenPosition(this GameObject go, float duration, Vector3 pos, GameObject target, string method) {
		return AdvancedTweener.Begin(go, duration, pos, target, method);
	}

	/// <summary>
	/// Minutes and seconds, unpadded: 75.4 gives "1:15".
	/// </summary>
	public static string GetTimeStringFromSeconds(this float seconds) {
		int total = (int)seconds;
		return (total / 60) + ":" + (total % 60);
	}
}
