// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// RectTransform, Behaviour and MonoBehaviour. The hierarchy keeps its children and positions; the
// lifecycle messages and the frame loop live in StandIn.Engine. Only the members the game's scripts
// call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;

        internal int _id = ++_nextId;
        internal bool _destroyed;

        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) { return IsNull(a) && IsNull(b); }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }

        public override int GetHashCode() { return _id; }

        /// <summary>
        /// Gives the bare name in this stub; Unity's Object.ToString adds the type in parentheses
        /// after it.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>
        /// Takes effect at the end of the frame, or after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) { Engine.ScheduleDestroy(obj, t); }

        public static void DestroyObject(Object obj, float t = 0) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            // A child object passes its root on here; Unity's DontDestroyOnLoad only takes root
            // objects and warns for others.
            Engine.KeepOnLoad(go.transform.root.gameObject);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>
        /// Copies the object's whole hierarchy, scripts and field values into the active scene; the
        /// copy's Awakes run once all of it is in place.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (Engine.Loading(null))
            {
                copy = source.CloneInto(map, null);
                foreach (var pair in map.ToList())
                {
                    (pair.Value as Component)?.RemapFields(map, source.scene == null);
                }
            }
            Engine.ActivateTree(copy);
            return map[original];
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// A shallow copy with a new identity, for Instantiate.
        /// </summary>
        internal Object CopyObject()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        /// <summary>
        /// Stands for scene or prefab content that was never written: GetComponent adds what is asked.
        /// </summary>
        internal bool _placeholder;
        /// <summary>
        /// The scene a root object belongs to; null for a prefab template.
        /// </summary>
        internal Engine.SceneData _scene;

        public string tag = "Untagged";

        public GameObject(string name) : this(name, Engine.SceneForNewObjects) { }

        internal GameObject(string name, Engine.SceneData scene)
        {
            this.name = name;
            // Every new object gets a RectTransform as its first component in this stub; Unity
            // gives it a plain Transform.
            _components.Add(new RectTransform { gameObject = this });
            _scene = scene;
            scene?.roots.Add(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf) { return false; }
                var parent = transform.parent;
                return parent == null ? _scene != null && _scene.loaded : parent.gameObject.activeInHierarchy;
            }
        }

        internal Engine.SceneData scene { get { return transform.root.gameObject._scene; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) { return; }
            var was = activeInHierarchy;
            _activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            var found = _components.FirstOrDefault(type.IsInstanceOfType);
            if (found == null && _placeholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                found = AddComponent(type);
            }
            return found;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!_components.Any(require.m_Type0.IsInstanceOfType)) { AddComponent(require.m_Type0); }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            _components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject._components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Active objects only, from the roots of the loaded scenes.
        /// </summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            foreach (var root in Engine.LiveObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
            {
                var current = root.transform;
                foreach (var part in parts.Skip(1))
                {
                    current = current?.Children.FirstOrDefault(c => c.name == part && c.gameObject.activeInHierarchy);
                }
                if (current != null) { return current.gameObject; }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from
        /// FindGameObjectWithTag, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map, Transform parent)
        {
            // The copy keeps the source's name; Unity's Instantiate appends "(Clone)" to it.
            var copy = new GameObject(name, parent == null ? Engine.SceneForNewObjects : null)
            {
                _activeSelf = _activeSelf,
                _placeholder = _placeholder,
                tag = tag,
            };
            map[this] = copy;
            var transformCopy = copy.transform;
            transformCopy.CopyLayout(transform);
            map[transform] = transformCopy;
            if (parent != null) { transformCopy.Attach(parent); }
            foreach (var component in _components.Skip(1))
            {
                var componentCopy = (Component)component.CopyObject();
                componentCopy.gameObject = copy;
                componentCopy.ResetEngineState();
                copy._components.Add(componentCopy);
                map[component] = componentCopy;
            }
            foreach (var child in transform.Children)
            {
                child.gameObject.CloneInto(map, transformCopy);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
            internal set { _gameObject = value; }
        }

        public Transform transform { get { return _gameObject.transform; } }

        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>()
        {
            // Inactive objects in the chain are searched too in this stub; Unity's
            // GetComponentInParent skips components on inactive objects by default.
            for (var current = transform; current != null; current = current.parent)
            {
                var found = current.gameObject._components.OfType<T>().FirstOrDefault();
                if (found != null) { return found; }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

        internal virtual void ResetEngineState() { }

        /// <summary>
        /// After a copy, fields that pointed into the source hierarchy point into the copy, and
        /// events get fresh listener lists, as the engine copies only what the editor set: a
        /// prefab's wiring is kept.
        /// </summary>
        internal void RemapFields(Dictionary<Object, Object> map, bool prefab)
        {
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(this);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                    {
                        field.SetValue(this, mapped);
                    }
                    else if (value is Object[] && field.FieldType.GetElementType() != null)
                    {
                        var array = (Object[])((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.TryGetValue(array[i], out mapped)) { array[i] = mapped; }
                        }
                        field.SetValue(this, array);
                    }
                    else if (value is Events.UnityEventBase)
                    {
                        field.SetValue(this, prefab ? ((Events.UnityEventBase)value).CopyFor(map) : Activator.CreateInstance(value.GetType()));
                    }
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        internal IEnumerable<Transform> Children { get { return _children.ToList(); } }

        public Quaternion rotation
        {
            // Reads and writes the local angles; parents' rotations are not combined, as they are
            // in Unity's world rotation.
            get { return Quaternion.Euler(localEulerAngles); }
            set { localEulerAngles = value.eulerAngles; }
        }

        public Quaternion localRotation { set { localEulerAngles = value.eulerAngles; } }

        /// <summary>
        /// World position: the parents' offsets added up (scale and rotation are not applied).
        /// </summary>
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var was = gameObject.activeInHierarchy;
            var world = position;
            var scene = gameObject.scene;
            if (_parent != null) { _parent._children.Remove(this); }
            else if (gameObject._scene != null) { gameObject._scene.roots.Remove(gameObject); }
            _parent = null;
            gameObject._scene = null;
            if (newParent != null) { Attach(newParent); }
            else
            {
                gameObject._scene = scene;
                scene?.roots.Add(gameObject);
            }
            if (worldPositionStays) { position = world; }
            Engine.ActiveChanged(gameObject, was);
        }

        internal void Attach(Transform newParent)
        {
            _parent = newParent;
            newParent._children.Add(this);
        }

        internal void Detach()
        {
            if (_parent != null) { _parent._children.Remove(this); }
            else if (gameObject._scene != null) { gameObject._scene.roots.Remove(gameObject); }
        }

        internal void CopyLayout(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localEulerAngles = other.localEulerAngles;
        }

        public void SetSiblingIndex(int index)
        {
            // Root objects keep their order in this stub; Unity also reorders roots among their
            // scene's top-level objects.
            if (_parent == null) { return; }
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Min(Math.Max(index, 0), _parent._children.Count), this);
        }

        /// <summary>
        /// Finds a descendant by a "a/b/c" path, inactive ones too. A missing child stands for
        /// scene content that was never written: it is created as an active placeholder.
        /// </summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                var next = current._children.FirstOrDefault(c => c.name == part);
                // Unity's Transform.Find returns null at this point instead of creating anything.
                if (next == null)
                {
                    var placeholder = new GameObject(part, null) { _placeholder = true };
                    placeholder.transform.Attach(current);
                    Engine.ActivateTree(placeholder);
                    next = placeholder.transform;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) { yield break; }
            yield return this;
            foreach (var child in _children.ToList())
            {
                foreach (var t in child.SelfAndDescendants(includeInactive)) { yield return t; }
            }
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject._components.OfType<T>()).FirstOrDefault();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// This is localPosition here, with anchors and pivot not applied; setting it through a
        /// Vector2 also sets z to 0, which Unity leaves unchanged.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        /// <summary>
        /// Built from sizeDelta alone and placed at the origin; Unity's rect also depends on the
        /// anchors and sits at minus the pivot times the size.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Sets sizeDelta outright; Unity sets the size relative to the anchors, which equals
            // this only when both anchors on that axis coincide.
            if (axis == Axis.Horizontal) { sizeDelta.x = size; } else { sizeDelta.y = size; }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) { return; }
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnabled;
        internal bool _filled;

        internal override void ResetEngineState()
        {
            _awoken = _started = _onEnabled = _filled = false;
        }

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>
    /// A script's place in the execution order: lower runs first, 0 is the default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { this.order = order; }

        public int order { get; private set; }
    }

    /// <summary>
    /// Marks a static method the engine calls once at start.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
