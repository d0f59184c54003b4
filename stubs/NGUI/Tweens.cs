// Stand-in for NGUI (Tasharen Entertainment): UITweener and the tweens the scripts use (TweenAlpha,
// TweenColor, TweenPosition, TweenRotation, TweenTransform). While enabled, a tween moves its value linearly
// from `from` to `to` over `duration` seconds (scaled time unless ignoreTimeScale), after `delay`; a Once tween
// then disables itself and runs its onFinished delegates once.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	protected bool mStarted;
	protected float mDelayLeft;
	protected float mFactor;
	protected bool mForward = true;

	/// <summary>Position of the tween, 0 (from) .. 1 (to).</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mDelayLeft = delay; }
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}
		float step = duration > 0f ? delta / duration : 1000f;
		mFactor += mForward ? step : -step;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Floor(mFactor);
		}
		else if (style == Style.PingPong)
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
					foreach (EventDelegate d in run) if (d != null && !d.oneShot) EventDelegate.Add(onFinished, d, false);
					current = before;
				}
			}
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(factor, isFinished); }
	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Starts (or turns) the tween from where it is; the delay counts again if it was stopped.</summary>
	public void Play(bool forward)
	{
		mForward = forward;
		if (!enabled) { mStarted = false; enabled = true; }
		Sample(mFactor, false);
	}

	/// <summary>Back to the start of the current direction (from when playing forward), value applied.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }
	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }
	public void RemoveOnFinished(EventDelegate del) { EventDelegate.Remove(onFinished, del); }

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

	public float value
	{
		get { return rect != null ? rect.alpha : 1f; }
		set { if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Lerp(from, to, factor); }
}

/// <summary>Color of the UIWidget on this object, else of the Light on it.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			Light l = GetComponent<Light>();
			return l != null ? l.color : Color.black;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			Light l = GetComponent<Light>();
			if (l != null) l.color = value;
		}
	}

	protected override void OnUpdate(float f, bool isFinished)
	{
		value = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
	}
}

/// <summary>localPosition (position if worldSpace) of this object.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float f, bool isFinished)
	{
		value = new Vector3(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}
}

/// <summary>localRotation of this object, as euler angles from `from` to `to`.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float f, bool isFinished)
	{
		value = Quaternion.Euler(Lerp(from.x, to.x, f), Lerp(from.y, to.y, f), Lerp(from.z, to.z, f));
	}
}

/// <summary>World position and rotation of this object, from the `from` transform (or where it was) to `to`.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	public bool includeLocalScale = false;

	bool mCached;
	Vector3 mPos, mScale;
	Quaternion mRot;

	protected override void OnUpdate(float f, bool isFinished)
	{
		if (to == null) return;
		if (!mCached) { mCached = true; mPos = transform.position; mRot = transform.rotation; mScale = transform.localScale; }
		Vector3 p0 = from != null ? from.position : mPos;
		Quaternion r0 = from != null ? from.rotation : mRot;
		Vector3 s0 = from != null ? from.localScale : mScale;
		Vector3 p1 = to.position;
		transform.position = new Vector3(Lerp(p0.x, p1.x, f), Lerp(p0.y, p1.y, f), Lerp(p0.z, p1.z, f));
		transform.rotation = Quaternion.Lerp(r0, to.rotation, f);
		if (includeLocalScale)
		{
			Vector3 s1 = to.localScale;
			transform.localScale = new Vector3(Lerp(s0.x, s1.x, f), Lerp(s0.y, s1.y, f), Lerp(s0.z, s1.z, f));
		}
	}
}
