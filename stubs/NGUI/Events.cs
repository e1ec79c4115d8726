// Stand-in for NGUI (Tasharen's UI plug-in): UICamera turns the engine's touches into OnPress(bool),
// OnClick() and OnDrag(Vector2) on the front-most active collider under each finger;
// UIEventListener turns those messages into its delegates; NGUITools' helpers.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 totalDelta;
        public GameObject pressed;
    }

    public static float touchClickThreshold = 40f;
    public static MouseOrTouch currentTouch;

    private readonly Dictionary<int, MouseOrTouch> _touches = new Dictionary<int, MouseOrTouch>();

    public static Camera mainCamera
    {
        get
        {
            var camera = First();
            return camera != null ? camera.GetComponent<Camera>() : Camera.main;
        }
    }

    private static UICamera First()
    {
        foreach (var camera in FindObjectsOfType<UICamera>())
        {
            if (camera.enabled)
            {
                return camera;
            }
        }
        return null;
    }

    private void Update()
    {
        if (First() != this)
        {
            return;
        }
        // Only touches are read here; NGUI's UICamera also turns mouse and keyboard input into
        // these messages.
        for (var i = 0; i < Input.touchCount; i++)
        {
            var touch = Input.GetTouch(i);
            MouseOrTouch state;
            if (!_touches.TryGetValue(touch.fingerId, out state))
            {
                state = new MouseOrTouch();
                _touches[touch.fingerId] = state;
            }
            currentTouch = state;
            state.pos = touch.position;
            if (touch.phase == TouchPhase.Began)
            {
                state.totalDelta = Vector2.zero;
                state.pressed = Raycast(touch.position);
                Notify(state.pressed, "OnPress", true);
            }
            else if (touch.phase == TouchPhase.Moved && state.pressed != null)
            {
                state.totalDelta += touch.deltaPosition;
                Notify(state.pressed, "OnDrag", touch.deltaPosition);
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                var pressed = state.pressed;
                state.pressed = null;
                Notify(pressed, "OnPress", false);
                if (pressed != null && touch.phase == TouchPhase.Ended && Raycast(touch.position) == pressed
                    && state.totalDelta.magnitude <= touchClickThreshold)
                {
                    Notify(pressed, "OnClick", null);
                }
                _touches.Remove(touch.fingerId);
            }
            currentTouch = null;
        }
    }

    private static void Notify(GameObject go, string message, object argument)
    {
        if (go != null && go.activeInHierarchy)
        {
            go.SendMessage(message, argument);
        }
    }

    /// <summary>
    /// Tests each enabled collider's bounds at the touch point, unlike NGUI, which casts a physics
    /// ray from the camera and filters hits by its event mask.
    /// </summary>
    public static GameObject Raycast(Vector3 screenPosition)
    {
        var camera = mainCamera;
        if (camera == null)
        {
            return null;
        }
        var world = camera.ScreenToWorldPoint(screenPosition);
        GameObject best = null;
        var bestDepth = int.MinValue;
        var bestZ = float.MaxValue;
        foreach (var collider in FindObjectsOfType<Collider>())
        {
            var bounds = collider.bounds;
            if (collider.enabled && bounds.Contains(new Vector3(world.x, world.y, bounds.center.z)))
            {
                Consider(collider.gameObject, bounds.center.z, ref best, ref bestDepth, ref bestZ);
            }
        }
        foreach (var collider in FindObjectsOfType<Collider2D>())
        {
            if (collider.enabled && collider.OverlapPoint(world))
            {
                Consider(collider.gameObject, collider.transform.position.z, ref best, ref bestDepth, ref bestZ);
            }
        }
        return best;
    }

    private static void Consider(GameObject go, float z, ref GameObject best, ref int bestDepth, ref float bestZ)
    {
        var depth = RaycastDepth(go);
        if (depth > bestDepth || (depth == bestDepth && z <= bestZ))
        {
            best = go;
            bestDepth = depth;
            bestZ = z;
        }
    }

    private static int RaycastDepth(GameObject go)
    {
        var own = go.GetComponent<UIWidget>();
        var depth = own != null ? own.depth : int.MaxValue;
        if (own == null)
        {
            foreach (var widget in go.GetComponentsInChildren<UIWidget>())
            {
                depth = System.Math.Min(depth, widget.depth);
            }
        }
        depth = depth == int.MaxValue ? 0 : depth;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var panel = t.GetComponent<UIPanel>();
            if (panel != null)
            {
                return panel.depth * 1000 + depth;
            }
        }
        return depth;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public delegate void BoolDelegate(GameObject go, bool state);

    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;

    public static UIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }
}

public static class NGUITools
{
    private static AudioSource _audioSource;

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        Attach(parent, go);
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        Attach(parent, go);
        return go.AddComponent<T>();
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
    {
        var sprite = AddChild<UISprite>(parent);
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }

    /// <summary>
    /// The pitch argument is ignored, and each call swaps the clip on one shared source and
    /// restarts it, unlike NGUI, which sets the pitch and plays the clip as a one-shot so sounds
    /// can overlap.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (_audioSource == null)
        {
            _audioSource = new GameObject("NGUI Sound").AddComponent<AudioSource>();
        }
        _audioSource.clip = clip;
        _audioSource.volume = volume;
        _audioSource.Play();
        return _audioSource;
    }
}
