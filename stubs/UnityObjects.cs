// Stand-in for the Unity engine's object model (objects, game objects, components, transforms and
// the messages the engine sends to behaviours), written from what the plug-in calls. Unity itself
// can't be had here; this is not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// An object model where every game object sits in one static list, owns its components and
    /// reaches its children through its Transform. Activating, enabling, adding, removing and
    /// destroying send Awake, OnEnable, OnDisable and OnDestroy by reflection at once. Engine walks
    /// the live list each frame to send Update and OnGUI and keeps what the GUI drew. Instantiate
    /// copies a whole hierarchy and points references inside it at the copies.
    /// </summary>
    public class Object {
        string objectName = "";
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Destroy acts at once, like DestroyImmediate, where Unity waits until the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object o) => DestroyImmediate(o);
        public static void DestroyImmediate(Object o) {
            if (!o) return;
            if (o is GameObject go) go.Destroy();
            else if (o is Component c) c.gameObject.RemoveComponent(c);
            else o.destroyed = true;
        }
        /// <summary>Keeps the object's root when the world it was made in ends.</summary>
        public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.gameObject; if (g) g.transform.root.gameObject.kept = true; }

        /// <summary>
        /// Only components are searched, so asking for GameObject gives an empty array here, unlike
        /// Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, (position, rotation));

        static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? at) where T : Object {
            if (original is GUISkin skin) return (T)(Object)skin.Copy();
            var source = original is Component c ? c.gameObject : original as GameObject;
            // Any other object is copied field by field, so a copied Material shares its property
            // dictionary with the original, unlike Unity's independent copy.
            if (source == null) { var copy = (Object)original.MemberwiseClone(); return (T)copy; }
            var map = new Dictionary<Object, Object>();
            var clone = source.CloneTree(map);
            clone.name = source.name + "(Clone)";
            // References among the cloned objects are pointed at the clones, as the engine does.
            foreach (var component in map.Values.OfType<Component>().Where(x => !(x is Transform)).ToList()) Remap(component, map);
            if (at.HasValue) { clone.transform.localPosition = at.Value.Item1; clone.transform.localRotation = at.Value.Item2; }
            if (parent) clone.transform.SetParent(parent, false);
            if (clone.activeInHierarchy) clone.Activate();
            return original is Component ? (T)map[original] : (T)(Object)clone;
        }

        static void Remap(Component component, Dictionary<Object, Object> map) {
            // Only fields holding an Object or an Object[] are redirected; references kept in
            // lists still point at the originals, unlike Unity.
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    var value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out var clone)) field.SetValue(component, clone);
                    else if (value is Object[] array && array.Any(x => x != null && map.ContainsKey(x))) {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++) if (copy[i] != null && map.TryGetValue(copy[i], out var e)) copy[i] = e;
                        field.SetValue(component, copy);
                    }
                }
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool kept;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] types) {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            live.Add(this);
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }
        void Attach(Component c) { c.gameObject = this; components.Add(c); if (c is Transform t) transform = t; }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (active == value) return;
            bool was = activeInHierarchy; active = value;
            if (!was && activeInHierarchy) Activate();
            else if (was && !activeInHierarchy) Deactivate();
        }

        /// <summary>Awake (once) and OnEnable for every enabled behaviour of the active subtree.</summary>
        internal void Activate() {
            foreach (var c in components.ToList()) (c as Behaviour)?.Wake();
            foreach (Transform child in transform.children.ToList()) if (child.gameObject.activeSelf) child.gameObject.Activate();
        }
        internal void Deactivate() {
            foreach (var c in components.ToList()) if (c is Behaviour b && b.enabled && b.awake) b.Send("OnDisable");
            foreach (Transform child in transform.children.ToList()) if (child.gameObject.activeSelf) child.gameObject.Deactivate();
        }

        internal void Destroy() {
            foreach (var child in transform.children.ToList()) child.gameObject.Destroy();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToList()) if (c is Behaviour b && b.awake) { if (wasActive && b.enabled) b.Send("OnDisable"); b.Send("OnDestroy"); }
            foreach (var c in components) c.destroyed = true;
            transform.parent?.children.Remove(transform);
            destroyed = true; live.Remove(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) (c as Behaviour)?.Wake();
            return c;
        }
        internal void RemoveComponent(Component c) {
            if (c is Behaviour b && b.awake) { if (activeInHierarchy && b.enabled) b.Send("OnDisable"); b.Send("OnDestroy"); }
            c.destroyed = true; components.Remove(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>(); Collect(found, includeInactive); return found.ToArray();
        }
        void Collect<T>(List<T> found, bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(found, includeInactive);
        }
        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map) {
            var clone = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { active = active };
            clone.transform.localPosition = transform.localPosition; clone.transform.localRotation = transform.localRotation; clone.transform.localScale = transform.localScale;
            if (transform is RectTransform rect) ((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
            map[this] = clone; map[transform] = clone.transform;
            foreach (var c in components.Where(x => !(x is Transform))) {
                // MemberwiseClone copies every field, private and unserialized ones too, where
                // Unity copies only serialized fields and leaves the rest at their defaults.
                var copy = (Component)c.Copy();
                if (copy is Behaviour b) b.awake = false;
                clone.Attach(copy); map[c] = copy;
            }
            foreach (var child in transform.children) child.gameObject.CloneTree(map).transform.SetParent(clone.transform, false);
            return clone;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal Object Copy() => (Object)MemberwiseClone();
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
        bool isEnabled = true;
        internal bool awake;
        public bool enabled {
            get => isEnabled;
            set {
                if (isEnabled == value) return; isEnabled = value;
                if (awake && gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }
        internal void Wake() {
            if (!awake) { awake = true; Send("Awake"); }
            if (isEnabled && gameObject.activeInHierarchy) Send("OnEnable");
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Message(Type type, string message) {
            if (messages.TryGetValue((type, message), out var method)) return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, message)] = method;
        }
        /// <summary>Calls the message method by name, as the engine does, when the behaviour has one.</summary>
        internal void Send(string message) => Message(GetType(), message)?.Invoke(this, null);
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public Vector3 localPosition = Vector3.zero, localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Matrix4x4 localToWorldMatrix => (parent == null ? Matrix4x4.identity : parent.localToWorldMatrix) * Matrix4x4.TRS(localPosition, localRotation, localScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 position {
            get => parent == null ? localPosition : parent.localToWorldMatrix.MultiplyPoint(localPosition);
            set => localPosition = parent == null ? value : parent.worldToLocalMatrix.MultiplyPoint(value);
        }
        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            Vector3 p = position, s = lossyScale; Quaternion r = rotation;
            bool was = gameObject.activeInHierarchy;
            parent?.children.Remove(this);
            parent = newParent; newParent?.children.Add(this);
            if (worldPositionStays) {
                position = p; rotation = r;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) gameObject.Activate(); else if (was && !now) gameObject.Deactivate();
        }

        /// <summary>Finds a descendant by a path of child names, "a/b".</summary>
        public Transform Find(string path) {
            var t = this;
            foreach (var part in path.Split('/')) { t = t.children.FirstOrDefault(c => c.name == part); if (t == null) return null; }
            return t;
        }
    }

    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}

namespace StandIn {
    using UnityEngine;

    /// <summary>
    /// The host's side of the stand-in engine: one frame step runs Update on every active behaviour,
    /// then OnGUI once for each queued input event and once for a repaint.
    /// </summary>
    public static class Engine {
        static readonly Queue<Event> pending = new Queue<Event>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static float FrameSeconds = .5f;

        public static void Queue(Event e) => pending.Enqueue(e);
        public static void Click(Vector2 screenPoint) { Queue(new Event { type = EventType.MouseDown, screenMouse = screenPoint }); Queue(new Event { type = EventType.MouseUp, screenMouse = screenPoint }); }
        public static void Type(string text) { foreach (var ch in text) Queue(new Event { type = EventType.KeyDown, character = ch }); }
        public static void Key(KeyCode key) { keysDown.Add(key); Queue(new Event { type = EventType.KeyDown, keyCode = key }); }

        public static void Step() => Step(FrameSeconds);
        /// <summary>A frame in which the host acts first (the player's input), then Update, OnGUI and a repaint.</summary>
        public static void Step(Action input) => Step(FrameSeconds, input);
        /// <summary>
        /// Unlike Unity, a frame sends only Update and OnGUI: Start, LateUpdate and FixedUpdate are
        /// never called.
        /// </summary>
        public static void Step(float seconds, Action input = null) {
            Time.frameCount++; Time.unscaledTime += seconds;
            input?.Invoke();
            foreach (var b in Active()) b.Send("Update");
            keysDown.Clear();
            while (pending.Count > 0) Gui(pending.Dequeue());
            GUI.drawn.Clear();
            Gui(new Event { type = EventType.Repaint, screenMouse = GUI.lastMouse });
        }

        /// <summary>Frame steps until that much time has passed.</summary>
        public static void Wait(float seconds) { for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end;) Step(); }

        static List<MonoBehaviour> Active() =>
            GameObject.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.awake).ToList();

        static void Gui(Event e) {
            if (e.type != EventType.Repaint) GUI.lastMouse = e.screenMouse;
            foreach (var b in Active().Where(x => Behaviour.Message(x.GetType(), "OnGUI") != null)) {
                GUI.Begin(e);
                b.Send("OnGUI");
            }
            Event.current = null;
        }

        /// <summary>What the last repaint drew, in drawing order.</summary>
        public static IReadOnlyList<Drawn> Screen => GUI.drawn;
    }

    /// <summary>One control or label of a repaint: its kind, text and rect on screen.</summary>
    public sealed class Drawn {
        public string Kind, Text; public Rect Rect; public bool Enabled;
        public override string ToString() => $"{Kind} \"{Text.Replace("\n", " | ")}\" {Rect}{(Enabled ? "" : " (disabled)")}";
    }
}
