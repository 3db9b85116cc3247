// Stand-in for the game engine's core (UnityEngine): objects with engine-style null, GameObjects,
// components, the transform hierarchy, messages found by name, coroutines, Invoke, Instantiate with
// the serializer's copy rules, Destroy, scenes, Resources, Application, Time, Debug, Cursor and the
// attributes. The host (start/) builds scenes and runs frames through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : objectName;
            set { if (this is Component c && c.go != null) c.go.name = value; else objectName = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// In this stub ToString gives only the name. Unity's Object.ToString adds the type in
        /// parentheses, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0) => EngineHost.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) =>
            ((obj as GameObject) ?? ((Component)obj).go).transform.root.gameObject.keepOnLoad = true;
        /// <summary>
        /// In this stub every Instantiate overload gives the copy the original's exact name. Unity
        /// appends "(Clone)" to the name of the new object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)EngineHost.Clone(original, null, position, rotation);
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            EngineHost.Live.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            EngineHost.FillSerializedDefaults(so, 0);
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true, keepOnLoad, isAsset;
        public int layer;
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when a tag is set that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            EngineHost.Register(this);
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            EngineHost.FillSerializedDefaults(c, 0);
            Attach(c);
            if (!EngineHost.building && !isAsset && activeInHierarchy) EngineHost.Activate(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            EngineHost.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is T found) return found;
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled != value) { m_enabled = value; EngineHost.EnabledChanged(this); } }
        }
        public bool isActiveAndEnabled => m_enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, running, started;
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        /// <summary>
        /// This stub matches only direct children with exactly this name. Unity's Transform.Find
        /// also takes a path such as "Arm/Hand" and walks down through the named descendants.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            if ((worldPosition - position).sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// In this stub anchoredPosition is just the x and y of localPosition. In Unity it is the
        /// pivot's position relative to the anchor reference point, so the two differ whenever that
        /// point is not at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int lastStep;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        /// <summary>
        /// In this stub deltaTime is fixed at one sixtieth of a second, and time advances by
        /// exactly that each frame. In Unity, deltaTime is the measured length of the last frame
        /// and varies.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        static string last;
        static int repeats;

        public static void Log(object message) => Write(message?.ToString());
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception e) => Write("Exception: " + e);
        /// <summary>
        /// This stub draws nothing, whereas Unity draws the line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        // The console collapses a message that repeats, as the engine's console does.
        static void Write(string message)
        {
            if (message == last) { repeats++; return; }
            Flush();
            Console.WriteLine(message);
            last = message;
        }

        internal static void Flush()
        {
            if (repeats > 0) Console.WriteLine($"  (the line above {repeats} more times)");
            repeats = 0;
            last = null;
        }
    }

    public static class Cursor
    {
        /// <summary>
        /// In this stub visible is only a stored flag. In Unity, setting it shows or hides the
        /// system mouse pointer.
        /// </summary>
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        /// <summary>
        /// This stub puts the persistent folder under the current working directory. Unity gives a
        /// per-user folder chosen by the platform.
        /// </summary>
        public static string persistentDataPath => Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var asset)) return asset;
            // This stub reads from disk only .csv and .txt files under Assets/Resources. Unity
            // loads assets kept in any folder named Resources, and it also makes text assets from
            // extensions such as .json, .xml and .bytes.
            foreach (var ext in new[] { ".csv", ".txt" })
            {
                string file = Path.Combine("Assets", "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            return asset is GameObject go && !typeof(GameObject).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : asset as T;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class ExecuteAlways : Attribute { }
    /// <summary>
    /// In this stub the attribute does nothing, so AddComponent never adds the named component.
    /// Unity adds it when a script marked with RequireComponent is added.
    /// </summary>
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    /// <summary>The host's side of the engine: scenes, assets, frames and the object registry.</summary>
    public static class EngineHost
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static int activeScene = -1, pendingScene = -1;

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> Live => live.ToArray();

        public static void RegisterScene(int buildIndex, Action builder) => scenes[buildIndex] = builder;
        public static void RegisterResource(string path, Object asset) => Resources.assets[path] = asset;

        /// <summary>Builds prefab assets: what the builder creates stays out of the scene, never awakened or updated.</summary>
        public static void BuildAssets(Action builder)
        {
            int before = live.Count;
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (var g in live.Skip(before)) g.isAsset = true;
            live.RemoveRange(before, live.Count - before);
        }

        internal static void Register(GameObject go) => live.Add(go);

        internal static IEnumerable<GameObject> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Subtree(c.gameObject)));

        public static void LoadScene(int buildIndex)
        {
            pendingScene = -1;
            foreach (var go in live.Where(g => g.transform.parent == null && !g.transform.root.gameObject.keepOnLoad).ToArray())
                DestroyNow(go);
            building = true;
            try { scenes[buildIndex](); }
            finally { building = false; }
            activeScene = buildIndex;
            foreach (var go in live.ToArray())
                if (go.activeInHierarchy && !go.destroyed)
                    foreach (var c in go.components.ToArray()) Activate(c);
        }

        public static void RunFrames(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds * 60); i < n && !QuitRequested; i++) RunFrame();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            RunStarts();
            // Here FixedUpdate and the physics step run exactly once per frame. Unity runs them on
            // a fixed timestep, by default 0.02 seconds, so a frame may see none, one or several.
            Broadcast("FixedUpdate");
            Physics.Step();
            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            foreach (var inv in invokes.Where(i => i.at <= Time.time + 1e-4f).ToArray())
            {
                invokes.Remove(inv);
                if (inv.target) Call(inv.target, inv.method);
            }
            Broadcast("LateUpdate");
            DG.Tweening.DOTween.Step();
            InputSystem.InputSystem.EndFrame();
            foreach (var d in destroys.Where(d => d.at <= Time.time + 1e-4f).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene >= 0) LoadScene(pendingScene);
        }

        /// <summary>Clears every object, asset, timer and stand-in state, for a new run.</summary>
        public static void Reset()
        {
            foreach (var go in live.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            live.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            activeScene = pendingScene = -1;
            QuitRequested = false;
            Time.time = 0;
            Physics.Reset();
            Shader.globals.Clear();
            DG.Tweening.DOTween.Clear();
            InputSystem.InputSystem.Reset();
            Photon.Pun.PhotonNetwork.Reset();
            AudioSource.History.Clear();
            Cursor.visible = true;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in Behaviours())
                    if (!mb.started && mb.running)
                    {
                        mb.started = any = true;
                        Call(mb, "Start");
                    }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            live.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();

        static void Broadcast(string message)
        {
            foreach (var mb in Behaviours())
                if (mb.running && mb.started && !mb.destroyed) Call(mb, message);
        }

        internal static void Send(GameObject go, string message, params object[] args)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && !mb.destroyed) Call(mb, message, args);
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name + argCount), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return methods[(type, name + argCount)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !c.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.m_enabled && !mb.running && c.go.activeInHierarchy && !mb.destroyed) { mb.running = true; Call(mb, "OnEnable"); }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.running) return;
            mb.running = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building || go.isAsset) return;
            foreach (var g in Subtree(go))
            {
                if (nowActive && !g.activeInHierarchy) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (nowActive) Activate(mb);
                    else { Deactivate(mb); StopCoroutines(mb); }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !(b is MonoBehaviour mb) || !mb.awoken || !b.go.activeInHierarchy) return;
            if (b.m_enabled) Activate(mb); else Deactivate(mb);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, lastStep = Time.frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = top.Current;
                if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co) => co.wait switch
        {
            WaitForSeconds _ => Time.time >= co.resumeAt - 1e-4f,
            WaitUntil u => u.predicate(),
            Coroutine other => other.done,
            _ => true,
        };

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.lastStep == Time.frameCount || co.owner.destroyed) continue;
                bool ready;
                try { ready = Ready(co); }
                catch (Exception e) { co.done = true; Debug.LogException(e); continue; }
                if (!ready) continue;
                co.lastStep = Time.frameCount;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null)) destroys.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Component c && !(obj is Transform))
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c.go.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var root = (obj as GameObject) ?? ((Component)obj).go;
            root.transform.parent?.children.Remove(root.transform);
            root.transform.parentT = null;
            foreach (var g in Subtree(root).ToArray())
            {
                foreach (var comp in g.components.ToArray())
                {
                    if (comp is MonoBehaviour mb) Retire(mb);
                    comp.destroyed = true;
                }
                g.destroyed = true;
                live.Remove(g);
            }
        }

        static void Retire(MonoBehaviour mb)
        {
            Deactivate(mb);
            if (mb.awoken) Call(mb, "OnDestroy");
            StopCoroutines(mb);
            mb.destroyed = true;
        }

        // --- Instantiate: the serializer's copy rules ---

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var srcRoot = (original as GameObject) ?? ((Component)original).go;
            bool wasBuilding = building;
            building = true;
            var root = CloneTree(srcRoot, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            building = wasBuilding;
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (!building && root.activeInHierarchy) ActiveChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                layer = src.layer, tag = src.tag, active = src.active
            };
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var comp in src.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                if (copy is Behaviour b) b.m_enabled = ((Behaviour)comp).m_enabled;
                go.Attach(copy);
                map[comp] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var c = CloneTree(child.gameObject, map);
                c.transform.parentT = go.transform;
                go.transform.children.Add(c.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        yield return f;
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
            || t.IsArray && Serializable(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
            || t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list:
                    var l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) l.Add(CopyValue(item, map));
                    return l;
            }
            if (v.GetType().IsValueType) return v;
            var obj = New(v.GetType());
            CopyFields(v, obj, map);
            return obj;
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>What the serializer gives a new object: no null list, array, string or serializable class.</summary>
        internal static void FillSerializedDefaults(object obj, int depth)
        {
            if (depth > 6) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                object value = f.FieldType == typeof(string) ? "" : f.FieldType.IsArray
                    ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : New(f.FieldType);
                if (!f.FieldType.IsArray && !(value is string) && !(value is IList)) FillSerializedDefaults(value, depth + 1);
                f.SetValue(obj, value);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = EngineHost.activeScene };
        public static void LoadScene(int sceneBuildIndex) => EngineHost.pendingScene = sceneBuildIndex;
    }
}

// Named only in a using: the namespace needs a type to exist in the assembly.
namespace UnityEngine.Serialization { internal static class Namespace { } }
