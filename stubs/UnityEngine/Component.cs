// Stand-in for the Unity engine (not the engine itself): components, behaviours and the
// script base with coroutines and Invoke; the frame loop in EngineLoop calls the messages.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

		public T GetComponent<T>() where T : class { return gameObjectValue.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : class { return gameObjectValue.GetComponents<T>(); }

		internal virtual void OnAdded() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				MonoBehaviour script = this as MonoBehaviour;
				bool wasActive = script != null && EngineLoop.IsActive(script);
				_enabled = value;
				if (script == null) return;
				if (!wasActive && EngineLoop.IsActive(script)) EngineLoop.Enabled(script);
				else if (wasActive && !EngineLoop.IsActive(script)) EngineLoop.Disabled(script);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		/// <summary>
		/// Unity refuses to start a coroutine on an inactive object and logs an error, but this
		/// stub starts it anyway and runs its first step at once.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			EngineLoop.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.coroutines)
			{
				if (c.owner == this) c.done = true;
			}
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, at = Time.time + time });
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator _routine;
		internal bool done;
		internal object wait;
		internal float resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			_routine = routine;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= resumeAt;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			return true;
		}

		internal void Step()
		{
			bool more;
			try
			{
				more = _routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				EngineLoop.Report(e);
				return;
			}
			if (!more)
			{
				done = true;
				return;
			}
			wait = _routine.Current;
			if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public class AsyncOperation
	{
		/// <summary>
		/// Only isDone exists here; Unity's progress and allowSceneActivation are absent.
		/// </summary>
		public bool isDone { get; internal set; }
	}
}
