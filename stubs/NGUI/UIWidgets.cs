// Stand-in for NGUI (Tasharen Entertainment): the widget classes the scripts touch (UIRect, UIWidget,
// UIBasicSprite, UILabel, UISprite, UITexture, UIPanel, UIRoot). No drawing: they only hold their values.
// NGUI types are global (no namespace), like the real library.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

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
	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}
	public int depth;
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public void SetDimensions(int w, int h) { mWidth = w < 2 ? 2 : w; mHeight = h < 2 ? 2 : h; }
}

/// <summary>Base of UISprite and UITexture (filled sprites).</summary>
public abstract class UIBasicSprite : UIWidget
{
	public bool invert;
	public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

/// <summary>What UISprite.GetAtlasSprite() returns: a sprite's entry in the atlas.</summary>
public class UISpriteData
{
	public int width = 64;
	public int height = 64;
}

public class UISprite : UIBasicSprite
{
	string mSpriteName = "";
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	/// <summary>No atlas here: every sprite is 64x64.</summary>
	public UISpriteData GetAtlasSprite() { return new UISpriteData(); }
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;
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
