/*
 * Sets local position to a linear blend of from and to by the tween factor. Begin starts a
 * TweenPosition at its current position heading to pos, and names target and method for
 * completion.
 */
using UnityEngine;

public class AdvancedTweener : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos, GameObject target, string method)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.eventReceiver = target;
		comp.callWhenFinished = method;
		return comp;
	}
}
