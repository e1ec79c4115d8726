// Stand-in for the Unity engine (UnityEngine.dll): Transform with parent/child position, rotation
// and scale maths, and Instantiate's cloning of a GameObject tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Vector3 _localEuler;
        private Vector3 _localScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localEuler; }
            set { _localEuler = new Vector3(Normalize(value.x), Normalize(value.y), Normalize(value.z)); }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return ToEuler(WorldRotation()); }
            set
            {
                var world = FromEuler(value);
                localEulerAngles = ReferenceEquals(_parent, null) ? value : ToEuler(N.Quaternion.Inverse(_parent.WorldRotation()) * world);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (ReferenceEquals(_parent, value))
                {
                    return;
                }
                var wasActive = gameObject.activeInHierarchy;
                var worldPosition = position;
                var worldRotation = WorldRotation();
                var worldScale = LossyScale();
                if (!ReferenceEquals(_parent, null))
                {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if (!ReferenceEquals(value, null))
                {
                    value.children.Add(this);
                }
                position = worldPosition;
                var parentRotation = ReferenceEquals(value, null) ? N.Quaternion.Identity : value.WorldRotation();
                localEulerAngles = ToEuler(N.Quaternion.Inverse(parentRotation) * worldRotation);
                var parentScale = ReferenceEquals(value, null) ? Vector3.one : value.LossyScale();
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                if (wasActive != gameObject.activeInHierarchy)
                {
                    GameObject.Activation(gameObject, !wasActive);
                }
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // In this stub an index outside 0 to childCount minus 1 throws the
            // ArgumentOutOfRangeException of List, whereas Unity's GetChild throws a
            // UnityException for a child out of bounds.
            return children[index];
        }

        internal void SetParentRaw(Transform value)
        {
            _parent = value;
            if (!ReferenceEquals(value, null))
            {
                value.children.Add(this);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return From(N.Vector3.Transform(To(point), WorldMatrix()));
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            N.Matrix4x4 inverse;
            return N.Matrix4x4.Invert(WorldMatrix(), out inverse) ? From(N.Vector3.Transform(To(point), inverse)) : Vector3.zero;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            return From(N.Vector3.TransformNormal(To(vector), WorldMatrix()));
        }

        public Vector3 TransformVector(float x, float y, float z)
        {
            return TransformVector(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            N.Matrix4x4 inverse;
            return N.Matrix4x4.Invert(WorldMatrix(), out inverse) ? From(N.Vector3.TransformNormal(To(vector), inverse)) : Vector3.zero;
        }

        /// <summary> Moves along the object's own axes by a distance in world units. </summary>
        public void Translate(Vector3 translation)
        {
            position += From(N.Vector3.Transform(To(translation), WorldRotation()));
        }

        internal Vector3 LossyScale()
        {
            var s = _localScale;
            return ReferenceEquals(_parent, null) ? s : Vector3.Scale(s, _parent.LossyScale());
        }

        private N.Quaternion LocalRotation()
        {
            return FromEuler(_localEuler);
        }

        internal N.Quaternion WorldRotation()
        {
            return ReferenceEquals(_parent, null) ? LocalRotation() : _parent.WorldRotation() * LocalRotation();
        }

        private N.Matrix4x4 WorldMatrix()
        {
            var local = N.Matrix4x4.CreateScale(To(_localScale)) * N.Matrix4x4.CreateFromQuaternion(LocalRotation()) * N.Matrix4x4.CreateTranslation(To(_localPosition));
            return ReferenceEquals(_parent, null) ? local : local * _parent.WorldMatrix();
        }

        private static N.Quaternion FromEuler(Vector3 e)
        {
            return N.Quaternion.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad);
        }

        private static Vector3 ToEuler(N.Quaternion q)
        {
            var m02 = 2 * (q.X * q.Z + q.W * q.Y);
            var m22 = 1 - 2 * (q.X * q.X + q.Y * q.Y);
            var m10 = 2 * (q.X * q.Y + q.W * q.Z);
            var m11 = 1 - 2 * (q.X * q.X + q.Z * q.Z);
            var m12 = 2 * (q.Y * q.Z - q.W * q.X);
            var x = (float)Math.Asin(Math.Max(-1, Math.Min(1, -m12)));
            var y = (float)Math.Atan2(m02, m22);
            var z = (float)Math.Atan2(m10, m11);
            return new Vector3(Normalize(x * Mathf.Rad2Deg), Normalize(y * Mathf.Rad2Deg), Normalize(z * Mathf.Rad2Deg));
        }

        private static float Normalize(float angle)
        {
            angle %= 360f;
            if (angle < 0)
            {
                angle += 360f;
            }
            return Math.Abs(angle - 360f) < 0.0001f ? 0 : angle;
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        private static N.Vector3 To(Vector3 v)
        {
            return new N.Vector3(v.x, v.y, v.z);
        }

        private static Vector3 From(N.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    internal static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(original, null, map);
            clone.name = original.name + "(Clone)";
            // Only the original's world position carries over to the root of the clone, while its
            // local rotation and scale are kept as they were. A rotated original under a rotated
            // parent therefore comes out turned differently here than in Unity, whose Instantiate
            // also gives the clone the original's world rotation.
            clone.transform.localPosition = original.transform.position;
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (clone.activeInHierarchy)
            {
                GameObject.Activation(clone, true);
            }
            return clone;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name);
            copy._activeSelf = original.activeSelf;
            copy.layer = original.layer;
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.SetParentRaw(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                c.go = copy;
                copy.components.Add(c);
                map[component] = c;
            }
            foreach (var child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            var behaviour = source as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)target)._enabled = behaviour._enabled;
            }
            var engine = typeof(Object).Assembly;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(flags))
                {
                    if (t.Assembly == engine || Serialized(field))
                    {
                        // This stub copies field values as they are. Arrays and generic lists get
                        // new containers through Remap, but any other reference, such as a plain
                        // class instance, ends up shared by the original and the clone. Any public
                        // field type is copied too. Unity instead gives the clone its own copies
                        // of serializable class instances and skips field types it cannot
                        // serialize.
                        field.SetValue(target, Remap(field.GetValue(source), map));
                    }
                }
            }
        }

        private static bool Serialized(FieldInfo field)
        {
            if (field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            return (field.IsPublic && (field.Attributes & FieldAttributes.NotSerialized) == 0) || field.IsDefined(typeof(SerializeField), true);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = (Array)array.Clone();
                for (var i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            var list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}
