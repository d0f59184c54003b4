// Stand-in for NGUI (Tasharen Entertainment): the widget classes the scripts touch (UIRect, UIWidget,
// UIBasicSprite, UILabel, UISprite, UITexture, UIPanel, UIRoot). No drawing: they only hold their values.
// NGUI types are global (no namespace), like the real library.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect above this one in the hierarchy (not on this object).</summary>
	public UIRect parent
	{
		get
		{
			Transform t = transform.parent;
			while (t != null)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
				t = t.parent;
			}
			return null;
		}
	}
}

public class UIWidget : UIRect
{
	protected Color mColor = Color.white;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value < 2 ? 2 : value; } }
	public int height { get { return mHeight; } set { mHeight = value < 2 ? 2 : value; } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

/// <summary>Base of UISprite and UITexture (filled sprites).</summary>
public abstract class UIBasicSprite : UIWidget
{
	protected float mFillAmount = 1f;
	public bool invert;
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

public class UILabel : UIWidget
{
	protected string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
	public override string ToString() { return mText; }
}

/// <summary>What UISprite.GetAtlasSprite() returns: a sprite's entry in the atlas.</summary>
public class UISpriteData
{
	public string name;
	public int x, y;
	public int width = 64;
	public int height = 64;
}

public class UISprite : UIBasicSprite
{
	protected string mSpriteName = "";
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	/// <summary>No atlas here: every sprite is 64x64.</summary>
	public UISpriteData GetAtlasSprite() { return new UISpriteData { name = mSpriteName }; }
}

public class UITexture : UIBasicSprite
{
	protected Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : UIRect
{
	protected float mAlpha = 1f;
	public int depth;
	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 720;
}
