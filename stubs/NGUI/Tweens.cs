// Stand-in for NGUI (Tasharen Entertainment): UITweener and the tweens the scripts use (TweenAlpha,
// TweenColor, TweenPosition, TweenRotation, TweenTransform). While enabled, a tween moves its value linearly
// from `from` to `to` over `duration` seconds (scaled time unless ignoreTimeScale); a Once tween
// then disables itself and runs its onFinished delegates once.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong = 2 }

	static UITweener current;

	public Style style = Style.Once;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	bool mForward = true;

	/// <summary>Position of the tween, 0 (from) .. 1 (to).</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float step = duration > 0f ? delta / duration : 1000f;
		mFactor += mForward ? step : -step;

		if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Floor(mFactor)); mForward = !mForward; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Floor(mFactor); mForward = !mForward; }
		}

		if (style == Style.Once && (duration <= 0f || (mForward && mFactor >= 1f) || (!mForward && mFactor <= 0f)))
		{
			mFactor = mFactor < 0f ? 0f : (mFactor > 1f ? 1f : mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (current != this)
			{
				UITweener before = current;
				current = this;
				List<EventDelegate> run = onFinished;
				onFinished = new List<EventDelegate>();
				try { EventDelegate.Execute(run); }
				finally
				{
					foreach (EventDelegate d in run) EventDelegate.Add(onFinished, d);
					current = before;
				}
			}
		}
		else Sample(mFactor, false);
	}

	void Sample(float factor, bool isFinished) { OnUpdate(factor, isFinished); }
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Starts (or turns) the tween forward from where it is.</summary>
	public void PlayForward()
	{
		mForward = true;
		enabled = true;
		Sample(mFactor, false);
	}

	/// <summary>Back to the start of the current direction (from when playing forward), value applied.</summary>
	public void ResetToBeginning()
	{
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

	protected static float Lerp(float a, float b, float f) { return a + (b - a) * f; }
	static float Floor(float f) { return (float)System.Math.Floor(f); }
}

/// <summary>Alpha of the UIRect (UIWidget or UIPanel) on this object, else of the first one below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect mRect;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = GetComponent<UIRect>();
			if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			return mRect;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { if (rect != null) rect.alpha = Lerp(from, to, factor); }
}

/// <summary>Color of the UIWidget on this object, else of the Light on it.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f, bool isFinished)
	{
		Color value = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) { w.color = value; return; }
		Light l = GetComponent<Light>();
		if (l != null) l.color = value;
	}
}

/// <summary>localPosition of this object.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f, bool isFinished)
	{
		transform.localPosition = new Vector3(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}
}

/// <summary>localRotation of this object, as euler angles from `from` to `to`.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}
}

/// <summary>World position and rotation of this object, from the `from` transform (or where it was) to `to`.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool mCached;
	Vector3 mPos;
	Quaternion mRot;

	protected override void OnUpdate(float f, bool isFinished)
	{
		if (to == null) return;
		if (!mCached) { mCached = true; mPos = transform.position; mRot = transform.rotation; }
		Vector3 p0 = from != null ? from.position : mPos;
		Quaternion r0 = from != null ? from.rotation : mRot;
		Vector3 p1 = to.position;
		transform.position = new Vector3(Lerp(p0.x, p1.x, f), Lerp(p0.y, p1.y, f), Lerp(p0.z, p1.z, f));
		transform.rotation = Quaternion.Lerp(r0, to.rotation, f);
	}
}
