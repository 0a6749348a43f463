// Stand-in for NGUI's tweens (UITweener and TweenPosition): a small working replacement.
// It moves the local position over the duration with its method's easing, then sends the
// finished message to its receiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public Method method = Method.Linear;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public float duration = 1f;

	float mFactor = 0f;

	void Update()
	{
		mFactor += (duration > 0f) ? Time.deltaTime / duration : 1f;
		if (mFactor > 1f)
		{
			mFactor = 1f;
		}
		bool isFinished = mFactor >= 1f;

		OnUpdate(Ease(mFactor), isFinished);

		if (isFinished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// These easings are polynomials (squares, and smoothstep for EaseInOut), while NGUI's own
	/// tweener uses sine-based curves, so midway positions differ though both ends match.
	/// </summary>
	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn:
				return f * f;
			case Method.EaseOut:
				return 1f - (1f - f) * (1f - f);
			case Method.EaseInOut:
				return f * f * (3f - 2f * f);
		}
		return f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from * (1f - factor) + to * factor;
	}
}
