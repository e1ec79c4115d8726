// Stand-in for NGUI (Tasharen's UI plug-in): widgets that hold their state (text, sprite, texture,
// colour, alpha, depth, size, pivot), panels, atlases, anchors and stretches. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    [SerializeField]
    private Color _color = Color.white;
    [SerializeField]
    private int _depth;
    [SerializeField]
    private int _width = 100;
    [SerializeField]
    private int _height = 100;
    [SerializeField]
    private Pivot _pivot = Pivot.Center;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public float alpha
    {
        get { return _color.a; }
        set { _color.a = value; }
    }

    public int depth
    {
        get { return _depth; }
        set { _depth = value; }
    }

    public int width
    {
        get { return _width; }
        set { _width = value; }
    }

    public int height
    {
        get { return _height; }
        set { _height = value; }
    }

    public Pivot pivot
    {
        get { return _pivot; }
        set { _pivot = value; }
    }

    public virtual Material material
    {
        get { return null; }
    }

    public Vector2 pivotOffset
    {
        get
        {
            var p = (int)_pivot;
            return new Vector2(p % 3 * 0.5f, 1 - p / 3 * 0.5f);
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            var offset = pivotOffset;
            var left = -offset.x * _width;
            var bottom = -offset.y * _height;
            return new[]
            {
                transform.TransformPoint(new Vector3(left, bottom)),
                transform.TransformPoint(new Vector3(left, bottom + _height)),
                transform.TransformPoint(new Vector3(left + _width, bottom + _height)),
                transform.TransformPoint(new Vector3(left + _width, bottom))
            };
        }
    }

    /// <summary>
    /// Empty in this stub; NGUI's UIWidget version rounds the widget's local position to whole
    /// pixels.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }

    /// <summary>
    /// Returns null when no ancestor holds a UIPanel, unlike NGUI, which then creates a panel.
    /// </summary>
    public UIPanel CreatePanel()
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var panel = t.GetComponent<UIPanel>();
            if (panel != null)
            {
                return panel;
            }
        }
        return null;
    }
}

public class UISprite : UIWidget
{
    [SerializeField]
    private UIAtlas _atlas;
    [SerializeField]
    private string _spriteName;

    public UIAtlas atlas
    {
        get { return _atlas; }
        set { _atlas = value; }
    }

    public string spriteName
    {
        get { return _spriteName; }
        set { _spriteName = value; }
    }

    public override Material material
    {
        get { return _atlas != null ? _atlas.spriteMaterial : null; }
    }

    public override void MakePixelPerfect()
    {
        var sprite = _atlas != null ? _atlas.GetSprite(_spriteName) : null;
        if (sprite != null)
        {
            width = sprite.width;
            height = sprite.height;
        }
    }
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline
    }

    [SerializeField]
    private string _text = string.Empty;
    [SerializeField]
    private int _fontSize = 16;
    [SerializeField]
    private Effect _effectStyle;

    public string text
    {
        get { return _text; }
        set { _text = value; }
    }

    public int fontSize
    {
        get { return _fontSize; }
        set { _fontSize = value; }
    }

    public Effect effectStyle
    {
        get { return _effectStyle; }
        set { _effectStyle = value; }
    }
}

public class UITexture : UIWidget
{
    [SerializeField]
    private Texture _mainTexture;
    private Material _material;

    public Texture mainTexture
    {
        get { return _mainTexture; }
        set { _mainTexture = value; }
    }

    public override Material material
    {
        get
        {
            if (_material == null)
            {
                _material = new Material();
            }
            return _material;
        }
    }

    public override void MakePixelPerfect()
    {
        if (_mainTexture != null)
        {
            width = _mainTexture.width;
            height = _mainTexture.height;
        }
    }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField]
    private float _alpha = 1;
    [SerializeField]
    private int _depth;

    public float alpha
    {
        get { return _alpha; }
        set { _alpha = value; }
    }

    public int depth
    {
        get { return _depth; }
        set { _depth = value; }
    }
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    [SerializeField]
    private Material _material;

    public Material spriteMaterial
    {
        get
        {
            if (_material == null)
            {
                _material = new Material();
            }
            return _material;
        }
    }

    public Texture texture
    {
        get { return spriteMaterial.mainTexture; }
    }

    public UISpriteData GetSprite(string spriteName)
    {
        return spriteList.Find(s => s.name == spriteName);
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center
    }

    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public GameObject container;

    private void Update()
    {
        var widget = container != null ? container.GetComponent<UIWidget>() : null;
        Vector3 bottomLeft;
        Vector3 topRight;
        if (widget != null)
        {
            var corners = widget.worldCorners;
            bottomLeft = corners[0];
            topRight = corners[2];
        }
        else
        {
            var camera = UICamera.mainCamera;
            if (camera == null)
            {
                return;
            }
            bottomLeft = camera.ScreenToWorldPoint(Vector3.zero);
            topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        }
        var size = topRight - bottomLeft;
        var fx = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0 : (side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 1 : 0.5f);
        var fy = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0 : (side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1 : 0.5f);
        var position = transform.position;
        transform.position = new Vector3(bottomLeft.x + size.x * (fx + relativeOffset.x), bottomLeft.y + size.y * (fy + relativeOffset.y), position.z);
    }
}

public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;
    public GameObject container;

    private void Update()
    {
        var widget = GetComponent<UIWidget>();
        if (widget == null)
        {
            return;
        }
        var parent = container != null ? container.GetComponent<UIWidget>() : null;
        widget.width = (int)(relativeSize.x * (parent != null ? parent.width : Screen.width));
        widget.height = (int)(relativeSize.y * (parent != null ? parent.height : Screen.height));
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    [SerializeField]
    private float _value;

    /// <summary>
    /// Stores any number, unlike NGUI, whose setter clamps it to 0..1 and notifies the bar's
    /// onChange listeners.
    /// </summary>
    public float value
    {
        get { return _value; }
        set { _value = value; }
    }
}
