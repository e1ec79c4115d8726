// Stand-in for the Unity engine (UnityEngine.dll): camera, colliders, renderers and assets. No
// rendering and no physics: the camera is orthographic maths, colliders answer hit tests, the audio
// and animator components record what they were asked to play for the host to print.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// A new camera's orthographic size is 1 here, unlike Unity, where it starts at 5.
        /// </summary>
        private float _orthographicSize = 1;

        /// <summary>
        /// Any enabled camera answers, the first one found. Unity's Camera.main returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float orthographicSize
        {
            get { return _orthographicSize; }
            set { _orthographicSize = value; }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public float fieldOfView { get; set; }

        /// <summary>
        /// The camera is always treated as orthographic and unrotated, so fieldOfView and the
        /// camera's rotation are ignored. Unity uses them for a perspective or rotated camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unit = _orthographicSize * 2 / Screen.height;
            var origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width * 0.5f) * unit, origin.y + (position.y - Screen.height * 0.5f) * unit, origin.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var unit = _orthographicSize * 2 / Screen.height;
            var origin = transform.position;
            return new Vector3((position.x - origin.x) / unit + Screen.width * 0.5f, (position.y - origin.y) / unit + Screen.height * 0.5f, position.z - origin.z);
        }
    }

    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public sealed class BoxCollider : Collider
    {
        private Vector3 _center;
        private Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }

        public override Bounds bounds
        {
            get
            {
                var h = _size * 0.5f;
                var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                var max = -min;
                for (var i = 0; i < 8; i++)
                {
                    var corner = transform.TransformPoint(_center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                    min = new Vector3(Math.Min(min.x, corner.x), Math.Min(min.y, corner.y), Math.Min(min.z, corner.z));
                    max = new Vector3(Math.Max(max.x, corner.x), Math.Max(max.y, corner.y), Math.Max(max.z, corner.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 _size = Vector2.one;

        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Offset and rotation are ignored: the box stays centred on the transform and axis-aligned
        /// at its scaled size. Unity's bounds include the collider's offset and rotation.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var s = transform.LossyScale();
                return new Bounds(transform.position, new Vector3(Math.Abs(_size.x * s.x), Math.Abs(_size.y * s.y), 0));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var local = transform.InverseTransformPoint(point);
            return Math.Abs(local.x) <= _size.x * 0.5f && Math.Abs(local.y) <= _size.y * 0.5f;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float _radius = 0.5f;

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        /// <summary>
        /// Only the x scale sizes the circle. Unity scales the radius by the larger of the x and y
        /// scales.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var d = 2 * _radius * Math.Abs(transform.LossyScale().x);
                return new Bounds(transform.position, new Vector3(d, d, 0));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            return ((Vector2)transform.InverseTransformPoint(point)).magnitude <= _radius;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private readonly Dictionary<int, Vector2[]> _paths = new Dictionary<int, Vector2[]>();

        public void SetPath(int index, Vector2[] points)
        {
            _paths[index] = (Vector2[])points.Clone();
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var p = (Vector2)transform.InverseTransformPoint(point);
            var inside = false;
            foreach (var path in _paths.Values)
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > p.y) != (path[j].y > p.y)
                        && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; set; }

        public ContactPoint2D[] contacts { get; set; }
    }

    public class Renderer : Component
    {
        private Material _material;

        /// <summary>
        /// The first read makes a blank Material. Unity's Renderer.material instead returns a copy
        /// of the shared material.
        /// </summary>
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material();
                }
                return _material;
            }
            set { _material = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            return _textures.TryGetValue(propertyName, out texture) ? texture : null;
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }

        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary> The format and mipmaps only matter to the graphics card. </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        /// <summary> The pixels set on it; a placeholder image is blank. </summary>
        public Color32[] GetPixels32()
        {
            return _pixels ?? new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors)
        {
            _pixels = (Color32[])colors.Clone();
        }

        /// <summary> Uploads to the graphics card in Unity; nothing is drawn here. </summary>
        public void Apply()
        {
        }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private float _endTime = -1;

        public AudioSource()
        {
            volume = 1;
        }

        public AudioClip clip { get; set; }

        public float volume { get; set; }

        public bool loop { get; set; }

        /// <summary>
        /// The end time is measured in scaled game time, so Time.timeScale stretches a clip here.
        /// Unity's audio playback does not follow timeScale.
        /// </summary>
        public bool isPlaying
        {
            get { return _endTime >= 0 && (loop || Time.time < _endTime); }
        }

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay)
        {
            if (clip == null)
            {
                return;
            }
            _endTime = Time.time + delay + clip.length;
            Player.Record("sound " + clip.name + (loop ? " (loop)" : string.Empty));
        }

        public void Stop()
        {
            _endTime = -1;
        }
    }

    public sealed class Animator : Behaviour
    {
        public void Play(string stateName)
        {
            Player.Record("animation " + name + ": " + stateName);
        }

        public void SetBool(string parameterName, bool value)
        {
            Player.Record("animation " + name + ": " + parameterName + "=" + value);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; }

        /// <summary>
        /// The body is empty and does nothing, whereas Unity's Clear removes the live particles.
        /// </summary>
        public void Clear(bool withChildren)
        {
        }
    }
}
