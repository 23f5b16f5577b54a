// Stand-in for the Unity player loop: the host that a scene builder (the example, the tests) drives frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static double fixedClock;

        /// <summary>Everything the game logged, in order.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>LogError messages and exceptions thrown by scripts.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>When set, each log line is also written here (the example prints to the console).</summary>
        public static Action<string> Output;

        internal static void Print(string line)
        {
            Logs.Add(line);
            Output?.Invoke(line);
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();
        static IEnumerable<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.AllOf<MonoBehaviour>()).ToList();

        // --- host hooks ---
        public static void Hold(params KeyCode[] keys) => Input.held.UnionWith(keys);
        public static void Release(params KeyCode[] keys) => Input.held.ExceptWith(keys);
        public static void ReleaseAll() => Input.held.Clear();
        public static void Set(ButtonControl button, bool pressed) => button.value = pressed ? 1f : 0f;
        public static void Set(Vector2Control control, Vector2 value) => control.value = value;
        public static void MoveMouse(Vector2 delta) => Mouse.current.pending = delta;
        public static void RegisterLayer(string name, int layer) => LayerMask.registered[name] = layer;
        public static void SetScreenSize(int width, int height) { Camera.screenWidth = width; Camera.screenHeight = height; }
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void DrawGizmosSelected(GameObject go) { foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) Send(b, "OnDrawGizmosSelected"); }

        public static void Reset()
        {
            foreach (GameObject g in Live().Where(g => g.transform.parent == null)) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); contacts.Clear(); scenes.Clear();
            Logs.Clear(); Errors.Clear(); Gizmos.Clear();
            fixedClock = 0;
            Time.Reset();
            Input.Reset();
            LayerMask.registered.Clear();
            SetScreenSize(1920, 1080);
            SceneManager.active = "SampleScene";
            SceneManager.pending = null;
            CriWare.CriAtomExPlayer.Reset();
        }

        public static void Frame(float seconds = 1 / 60f)
        {
            Time.Begin(seconds);
            Input.BeginFrame();
            StartPending();
            fixedClock += seconds * Time.timeScale;
            while (Time.timeScale > 0 && fixedClock >= Time.fixedDeltaTime - 1e-6)
            {
                fixedClock -= Time.fixedDeltaTime;
                FixedStep();
            }
            StartPending();
            Broadcast("Update");
            foreach (var call in invokes.Where(i => Time.current >= i.due - 1e-5).ToList())
            {
                invokes.Remove(call);
                if (call.owner) Send(call.owner, call.method);
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                if (!c.done && c.Ready) Guard(c.Advance);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (NavMeshAgent agent in Live().Where(g => g.activeInHierarchy).SelectMany(g => g.AllOf<NavMeshAgent>()).ToList())
                agent.Step(Time.deltaTime);
            foreach (GameObject g in Live().Where(g => g.activeInHierarchy && g.AllOf<Animator>().Any(a => a.enabled)))
                foreach (MonoBehaviour b in g.AllOf<MonoBehaviour>().Where(b => b.enabled).ToList()) Send(b, "OnAnimatorMove");
            Broadcast("LateUpdate");
            foreach (var d in destroys.Where(d => Time.current >= d.due - 1e-5).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            if (SceneManager.pending != null)
            {
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                foreach (GameObject g in Live().Where(g => g.transform.parent == null)) DestroyNow(g);
                SceneManager.active = scene;
                if (scenes.TryGetValue(scene, out Action build)) build();
            }
        }

        static void FixedStep()
        {
            Time.inFixedStep = true;
            Broadcast("FixedUpdate");
            foreach (Rigidbody body in Live().Where(g => g.activeInHierarchy).SelectMany(g => g.AllOf<Rigidbody>()).ToList())
                body.Integrate(Time.fixedDeltaTime);
            DetectContacts();
            Time.inFixedStep = false;
        }

        /// <summary>
        /// Contacts here come from overlapping axis-aligned bounds alone, and collision messages
        /// need no non-kinematic body, unlike Unity, which tests the collider shapes and sends
        /// OnCollision messages only when one of the two bodies is non-kinematic.
        /// </summary>
        static void DetectContacts()
        {
            Collider[] all = Physics.Active();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    Contact(a, b, contacts.Contains((a, b)) || contacts.Contains((b, a)) ? "Stay" : "Enter");
                }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b)) && !now.Contains((b, a)) && all.Contains(a) && all.Contains(b)) Contact(a, b, "Exit");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Notify(a, b, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger);
            Notify(b, a, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger);
        }

        static void Notify(Collider self, Collider other, string message, bool trigger)
        {
            object arg = trigger ? other : new Collision(other);
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour b in g.AllOf<MonoBehaviour>().ToList()) Send(b, message, arg);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
        }

        static void StartPending()
        {
            for (int round = 0; round < 10; round++)
            {
                var pending = Behaviours().Where(b => b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour b in pending)
                {
                    if (b.destroyed || b.started) continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject g in Subtree(root).ToList())
                foreach (MonoBehaviour b in g.AllOf<MonoBehaviour>().ToList())
                {
                    if (nowActive) Wake(b);
                    else if (b.awoken && b.enabled)
                    {
                        Send(b, "OnDisable");
                        b.StopAllCoroutines();
                    }
                }
        }

        static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    foreach (GameObject g in Subtree(child.gameObject)) yield return g;
        }

        internal static void Send(Behaviour target, string message, object arg = null)
        {
            MethodInfo m = Method(target.GetType(), message);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        static void Guard(Action step)
        {
            try { step(); }
            catch (Exception e) { Fail(e); }
        }

        static void Fail(Exception e)
        {
            Errors.Add(e.ToString());
            Print(e.GetType().Name + ": " + e.Message);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        internal static void ScheduleDestroy(Object target, float delay) => destroys.Add((target, delay > 0 ? Time.current + delay : double.MinValue));

        static void DestroyNow(Object target)
        {
            if (target == null) return;
            // A Transform skips this branch and falls through to destroy its whole GameObject,
            // unlike Unity, which refuses to destroy a Transform and logs an error.
            if (target is Component c && !(target is Transform))
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            List<GameObject> tree = go.Tree().ToList();
            foreach (GameObject g in tree)
                foreach (MonoBehaviour b in g.AllOf<MonoBehaviour>().Where(b => b.awoken && b.enabled && g.activeInHierarchy).ToList())
                    Send(b, "OnDisable");
            foreach (GameObject g in tree)
                foreach (MonoBehaviour b in g.AllOf<MonoBehaviour>().Where(b => b.awoken).ToList())
                    Send(b, "OnDestroy");
            go.transform.parentTransform?.children.Remove(go.transform);
            foreach (GameObject g in tree)
            {
                foreach (Component part in g.components) part.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject copy = CloneObject(source, null, map, pairs);
            foreach (var (from, to) in pairs)
            {
                for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (t.Assembly == typeof(EngineHost).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            f.SetValue(to, Remap(f.GetValue(from), map));
                if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            }
            return copy;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(parent != null && source.activeSelf);
            map[source] = copy;
            if (source.transform is RectTransform rect)
            {
                copy.UseRectTransform();
                ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            }
            copy.transform.CopyLocal(source.transform);
            if (parent != null) copy.transform.SetParent(parent, false);
            map[source.transform] = copy.transform;
            foreach (Component c in source.AllOf<Component>().Where(c => !(c is Transform)))
            {
                Component made = copy.AddComponent(c.GetType());
                map[c] = made;
                pairs.Add((c, made));
            }
            foreach (Transform child in source.transform.children.ToList())
                CloneObject(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        /// <summary>
        /// Only cloned Unity objects and arrays of Unity objects are remapped; a list or any other
        /// reference is shared with the source, unlike Unity's Instantiate, which gives the clone
        /// its own copy of each serialized list and array.
        /// </summary>
        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o && map.TryGetValue(o, out object mapped)) return mapped;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
