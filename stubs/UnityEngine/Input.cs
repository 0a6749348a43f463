// Stand-in for the Unity engine (not the engine itself): one pointer that the host or a test
// moves and presses. Each frame the loop casts a ray through it against the box colliders and
// sends the OnMouse* messages to the scripts of the object hit, as the engine does.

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
		/// The ray from the main camera through the pointer, or with no camera straight along +z
		/// from the pointer's world position.
		/// </summary>
		static Ray PointerRay()
		{
			Camera cam = Camera.main;
			return cam == null ? new Ray(mousePosition, Vector3.forward) : cam.ScreenPointToRay(mousePosition);
		}

		/// <summary>OnMouseEnter/Exit as the pointer moves over objects; OnMouseDown, OnMouseUp and OnMouseUpAsButton as it is pressed and released.</summary>
		internal static void SendMouseEvents()
		{
			GameObject over = null;
			if (_placed)
			{
				Ray ray = PointerRay();
				RaycastHit hit;
				if (Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity)) over = hit.collider.gameObject;
			}

			if (over != _over)
			{
				if (_over != null) EngineLoop.Send(_over, "OnMouseExit");
				if (over != null) EngineLoop.Send(over, "OnMouseEnter");
				_over = over;
			}
			if (mousePressed && !_wasPressed && over != null)
			{
				_down = over;
				EngineLoop.Send(over, "OnMouseDown");
			}
			if (!mousePressed && _wasPressed && _down != null)
			{
				GameObject down = _down;
				_down = null;
				EngineLoop.Send(down, "OnMouseUp");
				if (down == over) EngineLoop.Send(down, "OnMouseUpAsButton");
			}
			_wasPressed = mousePressed;
		}
	}
}
