// Stand-in for the Unity engine (not the engine itself): box colliders, ray casts against
// enabled boxes with layer masks, and the layer names.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isAsset; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>Distance along a unit world ray to the box, or -1 when it misses.</summary>
		internal float Intersect(Vector3 origin, Vector3 direction)
		{
			Vector3 o = transform.InverseTransformPoint(origin);
			Vector3 d = transform.InverseTransformPoint(origin + direction) - o;
			Vector3 min = center - size * 0.5f;
			Vector3 max = center + size * 0.5f;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z };
			float[] ds = { d.x, d.y, d.z };
			float[] mins = { min.x, min.y, min.z };
			float[] maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1E-09f)
				{
					if (os[i] < mins[i] || os[i] > maxs[i]) return -1f;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i];
				float t2 = (maxs[i] - os[i]) / ds[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			// As the engine's, a box that holds the ray's origin is not hit.
			if (tMax < tMin || tMin < 0f) return -1f;
			return tMin;
		}

		internal Bounds worldBounds { get { return Bounds.Through(transform, new Bounds(center, size)); } }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = float.MaxValue;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if ((layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					// Only BoxCollider components are tested here; Unity's Raycast also hits
					// sphere, capsule, mesh and its other collider types.
					BoxCollider box = c as BoxCollider;
					if (box == null || !box.Live) continue;
					float t = box.Intersect(origin, dir);
					if (t >= 0f && t <= maxDistance && t < best)
					{
						best = t;
						hitInfo = new RaycastHit { collider = box, point = origin + dir * t, distance = t };
					}
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		internal static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Bounds x = a.worldBounds;
			Bounds y = b.worldBounds;
			return x.min.x <= y.max.x && x.max.x >= y.min.x && x.min.y <= y.max.y && x.max.y >= y.min.y
				&& x.min.z <= y.max.z && x.max.z >= y.min.z;
		}
	}

	public static class LayerMask
	{
		/// <summary>The layer names of the project's settings; the first eight are the engine's.</summary>
		public static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			// The game's own layers (see Layers in src/).
			names[8] = "BeamAll";
			names[9] = "BeamNormal";
			names[10] = "BeamColor1";
			names[11] = "BeamColor2";
			names[12] = "BeamActive";
			names[13] = "Prism";
			names[14] = "Ghost";
		}

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}
	}
}
