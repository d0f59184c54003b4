// Stand-in for NGUI (Tasharen Entertainment): UICamera, the UI event source. No real input here: the host
// and tests feed touches through the extra static calls Click / Press / Drag, which send OnPress, OnDrag and
// OnClick to every MonoBehaviour on the touched object (like SendMessage) and run a UIButton's onClick.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;

	static readonly List<UICamera> list = new List<UICamera>();
	Camera mCam;

	/// <summary>The Camera on this object (added if the object has none).</summary>
	Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			if (mCam == null) mCam = gameObject.AddComponent<Camera>();
			return mCam;
		}
	}

	/// <summary>First active and enabled UICamera, or null.</summary>
	static UICamera first
	{
		get
		{
			for (int i = list.Count - 1; i >= 0; i--) if (list[i] == null) list.RemoveAt(i);
			foreach (UICamera c in list) if (c.isActiveAndEnabled) return c;
			return null;
		}
	}

	/// <summary>Camera of the first active and enabled UICamera, or null.</summary>
	public static Camera mainCamera
	{
		get { UICamera c = first; return c != null ? c.cachedCamera : null; }
	}

	void Awake() { if (GetComponent<Camera>() == null) mCam = gameObject.AddComponent<Camera>(); }
	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void OnDestroy() { list.Remove(this); }

	// ---- extra (not NGUI API): touches fed by the host and tests ----

	/// <summary>A tap on go: OnPress(true), OnPress(false), OnClick; an enabled UIButton on go runs onClick.</summary>
	public static void Click(GameObject go)
	{
		if (go == null) return;
		if (!go.activeInHierarchy) { Debug.Log("[NGUI] click ignored, " + go.name + " is not active"); return; }
		currentTouchID = 0;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null) button.Press();
		Notify(go, "OnPress", true);
		if (button != null) button.Release();
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		if (button != null && go.activeInHierarchy) button.Click();
	}

	/// <summary>Touch down (pressed) or up at a screen position: sends OnPress(pressed).</summary>
	public static void Press(GameObject go, bool pressed, Vector2 screenPos)
	{
		if (go == null) return;
		currentTouchID = 0;
		currentTouch.pos = screenPos;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null) { if (pressed) button.Press(); else button.Release(); }
		Notify(go, "OnPress", pressed);
	}

	/// <summary>Moves the touch to a screen position: sends OnDrag(delta from the last position).</summary>
	public static void Drag(GameObject go, Vector2 screenPos)
	{
		if (go == null) return;
		currentTouchID = 0;
		Vector2 delta = screenPos - currentTouch.pos;
		currentTouch.pos = screenPos;
		Notify(go, "OnDrag", delta);
	}

	/// <summary>Like SendMessage(name, arg, DontRequireReceiver) on an active object.</summary>
	static void Notify(GameObject go, string name, object arg)
	{
		if (go == null || !go.activeInHierarchy) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			if (mb != null) EngineLoop.Invoke(mb, name, arg, false);
	}
}
