// Stand-in for the Unity engine (not the engine itself): one pointer that the host or a test
// moves and presses. Each frame the loop casts a ray through it against the box colliders and
// sends the OnMouse* messages to the scripts of the object hit, as the engine does.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		/// <summary>The pointer on the screen in pixels (with no main camera, its world x, y and z); none until the host or a test places it.</summary>
		public static Vector3 mousePosition
		{
			get { return _position; }
			set { _position = value; _placed = true; }
		}

		/// <summary>Whether the pointer's button is held.</summary>
		public static bool mousePressed;

		static Vector3 _position;
		static bool _placed;
		static GameObject _over;
		static GameObject _down;
		static bool _wasPressed;

		internal static void Reset()
		{
			_position = Vector3.zero;
			_placed = false;
			mousePressed = false;
			_over = null;
			_down = null;
			_wasPressed = false;
		}

		/// <summary>
		/// The ray from the main camera through the pointer (a perspective camera with the
		/// engine's default 60 degree field of view), or with no camera straight along +z from
		/// the pointer's world position.
		/// </summary>
		static void PointerRay(out Vector3 origin, out Vector3 direction)
		{
			Camera cam = EngineLoop.SceneObjects().Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
				.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			if (cam == null)
			{
				origin = mousePosition;
				direction = Vector3.forward;
				return;
			}
			float h = (float)Math.Tan(30.0 * Math.PI / 180.0);
			float x = (mousePosition.x / Screen.width * 2f - 1f) * h * Screen.width / Screen.height;
			float y = (mousePosition.y / Screen.height * 2f - 1f) * h;
			Transform t = cam.transform;
			origin = t.position;
			direction = t.forward + t.right * x + t.up * y;
		}

		/// <summary>OnMouseEnter/Exit as the pointer moves over objects; OnMouseDown, OnMouseUp and OnMouseUpAsButton as it is pressed and released.</summary>
		internal static void SendMouseEvents()
		{
			GameObject over = null;
			if (_placed)
			{
				Vector3 origin;
				Vector3 direction;
				PointerRay(out origin, out direction);
				RaycastHit hit;
				if (Physics.Raycast(origin, direction, out hit, float.PositiveInfinity)) over = hit.collider.gameObject;
			}

			if (over != _over)
			{
				if (_over != null) Send(_over, "OnMouseExit");
				if (over != null) Send(over, "OnMouseEnter");
				_over = over;
			}
			if (mousePressed && !_wasPressed && over != null)
			{
				_down = over;
				Send(over, "OnMouseDown");
			}
			if (!mousePressed && _wasPressed && _down != null)
			{
				GameObject down = _down;
				_down = null;
				Send(down, "OnMouseUp");
				if (down == over) Send(down, "OnMouseUpAsButton");
			}
			_wasPressed = mousePressed;
		}

		static void Send(GameObject go, string message)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (EngineLoop.IsActive(b)) EngineLoop.Call(b, message);
			}
		}
	}
}
