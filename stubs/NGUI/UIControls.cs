// Stand-in for NGUI (Tasharen Entertainment): buttons, popup lists, progress/scroll bars, scroll views and
// drag objects. Their delegate lists run when the host clicks (UICamera.Click) or when a value is set.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Pressed = 2, Disabled }

	protected State mState = State.Normal;
	bool mInteractable = true;

	/// <summary>Enabled component and not switched off through isEnabled.</summary>
	public virtual bool isEnabled
	{
		get { return enabled && mInteractable; }
		set
		{
			mInteractable = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public virtual void SetState(State state, bool instant) { mState = state; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	string mNormalSprite;
	string mPressedSprite;

	public string normalSprite
	{
		get { return mNormalSprite; }
		set { mNormalSprite = value; if (mState == State.Normal) ShowSprite(value); }
	}

	public string pressedSprite
	{
		get { return mPressedSprite; }
		set { mPressedSprite = value; if (mState == State.Pressed) ShowSprite(value); }
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Pressed: ShowSprite(mPressedSprite); break;
			default: ShowSprite(mNormalSprite); break;
		}
	}

	void ShowSprite(string sprite)
	{
		if (string.IsNullOrEmpty(sprite)) sprite = mNormalSprite;
		if (string.IsNullOrEmpty(sprite)) return;
		UISprite s = GetComponent<UISprite>();
		if (s != null) s.spriteName = sprite;
	}

	/// <summary>What a click does (UICamera.Click calls it): runs onClick with current = this, if enabled.</summary>
	internal void Press() { if (isEnabled) SetState(State.Pressed, true); }
	internal void Release() { if (isEnabled) SetState(State.Normal, true); }
	internal bool Click()
	{
		if (!isEnabled || current == this) return false;
		UIButton before = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = before; }
		return true;
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mSelectedItem;
	bool mExecuting;

	/// <summary>Setting the value (non-null) runs onChange.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (mSelectedItem == null || mExecuting) return;
			mExecuting = true;
			try { EventDelegate.Execute(onChange); }
			finally { mExecuting = false; }
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;
	bool mExecuting;

	/// <summary>Value in 0..1; setting it runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			mValue = value < 0f ? 0f : (value > 1f ? 1f : value);
			if (mExecuting) return;
			mExecuting = true;
			try { EventDelegate.Execute(onChange); }
			finally { mExecuting = false; }
		}
	}
}

public class UIScrollBar : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
	public UIProgressBar verticalScrollBar;
}

public class UIDragObject : MonoBehaviour
{
	public UIRect contentRect;
}
