// Stand-in for the Unity engine (UnityEngine.dll): the object model. Object with Unity's
// "destroyed equals null", GameObject, Component, Behaviour and MonoBehaviour, with the messages
// called by reflection and Destroy deferred to the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id;
        private string _name = string.Empty;
        internal bool destroyed;
        internal bool destroyPending;

        public Object()
        {
            _id = ++_nextId;
        }

        /// <summary>
        /// Reading or setting the name of a destroyed object still works here, while Unity throws a
        /// MissingReferenceException for it.
        /// </summary>
        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = IsNull(a);
            var bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        /// <summary>
        /// Gives the bare name, while Unity's Object.ToString gives the name followed by the type
        /// in parentheses, such as "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending)
            {
                return;
            }
            obj.destroyPending = true;
            Player.QueueDestroy(obj);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            var go = original as GameObject;
            if (go != null)
            {
                return Cloner.Clone(go);
            }
            var component = original as Component;
            if (component != null)
            {
                var index = component.gameObject.components.IndexOf(component);
                return Cloner.Clone(component.gameObject).components[index];
            }
            // Any other kind of object comes back as the very same instance here, whereas Unity's
            // Instantiate makes a new copy of any Object it is given.
            return original;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var result = new List<T>();
            foreach (var go in Player.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components)
                {
                    var t = c as T;
                    if (t != null && !t.destroyed)
                    {
                        result.Add(t);
                    }
                }
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform _transform;
        internal bool _activeSelf = true;
        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            Player.Register(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !_activeSelf)
                {
                    return false;
                }
                var parent = _transform.parent;
                return ReferenceEquals(parent, null) ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
            {
                Activation(this, !was);
            }
        }

        internal static void Activation(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || go.activeInHierarchy != active)
                {
                    continue;
                }
                if (active)
                {
                    mb.Wake();
                }
                else
                {
                    mb.Sleep();
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && !child.destroyed)
                {
                    Activation(child.gameObject, active);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.go = this;
            components.Add(component);
            var mb = component as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                mb.Wake();
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var c in components)
            {
                var t = c as T;
                if (t != null && !t.destroyed)
                {
                    return t;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            var result = new List<T>();
            foreach (var c in components)
            {
                var t = c as T;
                if (t != null && !t.destroyed)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result) where T : Component
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>
        /// Calls the method on every live MonoBehaviour, even when this GameObject is inactive, and
        /// silently does nothing when no component has the method. Unity sends no messages to
        /// inactive objects and, with its default options, logs an error when nothing receives the
        /// message.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    Messages.Send(mb, methodName, value);
                }
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            var wasActive = activeInHierarchy;
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.Teardown(wasActive);
                }
                c.destroyed = true;
            }
            if (!ReferenceEquals(transform.parent, null))
            {
                transform.parent.children.Remove(transform);
                transform.SetParentRaw(null);
            }
            destroyed = true;
            Player.Unregister(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        internal override string GetName()
        {
            return go.name;
        }

        internal override void SetName(string value)
        {
            go.name = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return go.GetComponents<T>();
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            var mb = this as MonoBehaviour;
            if (mb != null)
            {
                mb.Teardown(go.activeInHierarchy);
            }
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && !destroyed && go.activeInHierarchy)
                {
                    Messages.Send(mb, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<CoroutineState> coroutines = new List<CoroutineState>();

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Player.RegisterBehaviour(this);
                Messages.Send(this, "Awake", null);
            }
            if (enabled && !destroyed && go.activeInHierarchy)
            {
                Messages.Send(this, "OnEnable", null);
            }
        }

        internal void Sleep()
        {
            if (awoken && enabled)
            {
                Messages.Send(this, "OnDisable", null);
            }
            coroutines.Clear();
        }

        internal void Teardown(bool wasActive)
        {
            if (wasActive && awoken && enabled)
            {
                Messages.Send(this, "OnDisable", null);
            }
            if (awoken)
            {
                Messages.Send(this, "OnDestroy", null);
            }
            coroutines.Clear();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var state = new CoroutineState(routine);
            coroutines.Add(state);
            state.Step(this);
            return state.Handle;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            coroutines.RemoveAll(c => ReferenceEquals(c.Routine, routine));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    internal sealed class CoroutineState
    {
        public readonly IEnumerator Routine;
        public readonly Coroutine Handle = new Coroutine();
        public float ResumeAt;
        public bool EndOfFrame;
        public int Frame;
        public Coroutine WaitFor;

        public CoroutineState(IEnumerator routine)
        {
            Routine = routine;
        }

        public bool Ready(bool endOfFrame)
        {
            if (WaitFor != null)
            {
                return WaitFor.done && !endOfFrame;
            }
            if (EndOfFrame != endOfFrame)
            {
                return false;
            }
            return endOfFrame || (Frame < Time.frameCount && Time.time >= ResumeAt);
        }

        public void Step(MonoBehaviour owner)
        {
            bool more;
            try
            {
                more = Routine.MoveNext();
            }
            catch (Exception e)
            {
                Player.ReportException(e);
                more = false;
            }
            if (!more)
            {
                Handle.done = true;
                owner.coroutines.Remove(this);
                return;
            }
            var current = Routine.Current;
            Frame = Time.frameCount;
            EndOfFrame = current is WaitForEndOfFrame;
            WaitFor = current as Coroutine;
            var wait = current as WaitForSeconds;
            ResumeAt = wait != null ? Time.time + wait.seconds : 0;
            var nested = current as IEnumerator;
            if (nested != null)
            {
                WaitFor = owner.StartCoroutine(nested);
            }
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public static void Send(MonoBehaviour target, string name, object argument)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                return;
            }
            var parameters = method.GetParameters().Length == 0 ? null : new[] { argument };
            try
            {
                var result = method.Invoke(target, parameters);
                var routine = result as IEnumerator;
                if (routine != null)
                {
                    target.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Player.ReportException(e.InnerException);
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!Cache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                Cache[type] = methods;
            }
            MethodInfo method;
            if (methods.TryGetValue(name, out method))
            {
                return method;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        method = m;
                        break;
                    }
                }
                if (method != null)
                {
                    break;
                }
            }
            methods[name] = method;
            return method;
        }
    }
}
