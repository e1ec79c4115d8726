// Stand-in for the Unity engine (UnityEngine.dll): the player loop and what the host needs of it
// (run a frame, inject touches and keys, find an object by path, register prefabs, read the log of
// sounds and animations, the Application.Quit flag). Not a Unity API: Unity itself plays this part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Host
{
    public static class Player
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        private static readonly List<string> Records = new List<string>();
        private static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool QuitRequested { get; set; }

        public static IList<Exception> Errors
        {
            get { return Exceptions; }
        }

        public static void Reset()
        {
            Objects.Clear();
            Behaviours.Clear();
            DestroyQueue.Clear();
            Prefabs.Clear();
            Records.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.touchList = new Touch[0];
            Input.keysDown.Clear();
            Resources.Clear();
            PlayerPrefs.Reload();
        }

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            // The step is the host's value times timeScale, with no upper limit. Unity caps
            // Time.deltaTime at Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var mb in Behaviours.ToArray())
            {
                if (Alive(mb) && !mb.started && mb.enabled)
                {
                    mb.started = true;
                    Messages.Send(mb, "Start", null);
                }
            }
            foreach (var mb in Behaviours.ToArray())
            {
                if (Alive(mb) && mb.started && mb.enabled)
                {
                    Messages.Send(mb, "Update", null);
                }
            }
            RunCoroutines(false);
            RunCoroutines(true);
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (var o in batch)
                {
                    o.DestroyNow();
                }
            }
            Behaviours.RemoveAll(mb => mb.destroyed);
            Input.touchList = new Touch[0];
            Input.keysDown.Clear();
            Input.mouseWasHeld = Input.mouseHeld;
        }

        private static bool Alive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.gameObject.activeInHierarchy;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in Behaviours.ToArray())
            {
                foreach (var state in mb.coroutines.ToArray())
                {
                    if (Alive(mb) && mb.coroutines.Contains(state) && state.Ready(endOfFrame))
                    {
                        state.Step(mb);
                    }
                }
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touchList = touches;
        }

        public static void SetMouse(Vector3 position, bool held)
        {
            Input.mousePosition = position;
            Input.mouseHeld = held;
        }

        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            MakeAsset(prefab);
            Prefabs[path] = prefab;
        }

        public static void MakeAsset(GameObject prefab)
        {
            prefab.isAsset = true;
            Objects.Remove(prefab);
        }

        /// <summary> The object at PATH: its first name may stand at any depth, an active object first; NAME#N is the N-th active one of that name. </summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            IEnumerable<GameObject> level = Objects;
            GameObject found = null;
            foreach (var segment in names)
            {
                var hash = segment.LastIndexOf('#');
                var name = hash > 0 ? segment.Substring(0, hash) : segment;
                var matches = level.Where(o => o.name == name && !o.destroyed).ToList();
                found = hash > 0
                    ? matches.Where(o => o.activeInHierarchy).Skip(int.Parse(segment.Substring(hash + 1)) - 1).FirstOrDefault()
                    : matches.FirstOrDefault(o => o.activeInHierarchy) ?? matches.FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.transform.children.Select(t => t.gameObject);
            }
            return found;
        }

        public static List<string> TakeLog()
        {
            var log = Records.ToList();
            Records.Clear();
            return log;
        }

        public static void Record(string line)
        {
            Records.Add(line);
        }

        internal static GameObject Prefab(string path)
        {
            GameObject prefab;
            return Prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            Objects.Remove(go);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return Objects.ToArray();
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            Behaviours.Add(mb);
        }

        internal static void QueueDestroy(Object o)
        {
            DestroyQueue.Add(o);
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("exception: " + e);
        }
    }
}
