// Not a Unity API: the small class that starts the engine stand-in and runs its frames, for the
// player and the tests. It keeps the scenes, sends the lifecycle messages, runs Invoke, coroutines
// and deferred Destroy, and turns a click or key press into what the engine would see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        internal class SceneData
        {
            public string name;
            public bool loaded = true;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        private class SceneLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        private static readonly List<SceneData> _scenes = new List<SceneData>();
        private static SceneData _active;
        private static SceneData _dontDestroy;
        private static SceneData _loadingScene;
        private static int _loadingDepth;
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _destroyNow = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> _destroyLater = new List<KeyValuePair<Object, float>>();
        private static readonly List<SceneLoad> _sceneLoads = new List<SceneLoad>();
        private static readonly List<SceneData> _sceneUnloads = new List<SceneData>();
        private static readonly Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();
        private static bool _initialized;

        internal static int FrameCount;

        /// <summary>
        /// Set by Application.Quit.
        /// </summary>
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// Where PlayerPrefs and Application.persistentDataPath live.
        /// </summary>
        public static string DataPath { get; private set; }

        /// <summary>
        /// Clears any earlier run, calls the game's [RuntimeInitializeOnLoadMethod] methods once,
        /// and loads the first scene.
        /// </summary>
        public static void Start(string firstScene, string dataPath)
        {
            foreach (var root in LiveObjects().Where(g => g.transform.parent == null).ToList()) { DestroyNow(root); }
            _scenes.Clear();
            _behaviours.Clear();
            _invokes.Clear();
            _coroutines.Clear();
            _destroyNow.Clear();
            _destroyLater.Clear();
            _sceneLoads.Clear();
            _sceneUnloads.Clear();
            _dontDestroy = new SceneData { name = "DontDestroyOnLoad" };
            _scenes.Add(_dontDestroy);
            _active = _dontDestroy;
            DataPath = dataPath;
            System.IO.Directory.CreateDirectory(dataPath);
            QuitRequested = false;
            Time.time = 0;
            Time.deltaTime = 0;
            PlayerPrefs.Load();
            if (!_initialized)
            {
                _initialized = true;
                var game = Assembly.Load("Assembly-CSharp");
                foreach (var method in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                {
                    // This runs every static method marked RuntimeInitializeOnLoadMethod, whatever
                    // load type the attribute names, once per process and before the first scene
                    // loads. In Unity, a method with the default load type (AfterSceneLoad) runs
                    // only after the first scene's objects are awake.
                    if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) { method.Invoke(null, null); }
                }
            }
            DoLoad(new SceneLoad { name = firstScene, mode = LoadSceneMode.Single });
        }

        /// <summary>
        /// One frame: Start, FixedUpdate, Update, due Invokes and coroutines, LateUpdate, end-of-frame
        /// coroutines, then deferred destroys and scene loads.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            FrameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var current = _behaviours.OrderBy(ExecutionOrder).ToList();
            foreach (var mb in current.Where(Running).Where(mb => !mb._started))
            {
                mb._started = true;
                Send(mb, "Start");
            }
            // FixedUpdate is sent exactly once per frame, right before Update, whatever deltaTime
            // is. Unity runs FixedUpdate zero or more times per frame on its own fixed timestep.
            foreach (var message in new[] { "FixedUpdate", "Update" })
            {
                foreach (var mb in current.Where(mb => mb._started && Running(mb))) { Send(mb, message); }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in current.Where(mb => mb._started && Running(mb))) { Send(mb, "LateUpdate"); }
            RunCoroutines(true);
            Input.EndFrame();
            foreach (var later in _destroyLater.Where(p => p.Value <= Time.time).ToList())
            {
                _destroyLater.Remove(later);
                _destroyNow.Add(later.Key);
            }
            while (_destroyNow.Count > 0)
            {
                var obj = _destroyNow[0];
                _destroyNow.RemoveAt(0);
                DestroyNow(obj);
            }
            foreach (var scene in _sceneUnloads.ToList())
            {
                _sceneUnloads.Remove(scene);
                UnloadNow(scene);
            }
            foreach (var load in _sceneLoads.Where(l => l.operation.allowSceneActivation).ToList())
            {
                _sceneLoads.Remove(load);
                DoLoad(load);
            }
            _behaviours.RemoveAll(mb => mb._destroyed);
        }

        /// <summary>
        /// A click on an active object: it becomes the selected object while its Button, Toggle or
        /// EventTrigger runs. What a handler throws is logged as an exception, as the event system does.
        /// </summary>
        public static void Click(GameObject target)
        {
            EventSystem.current.currentSelectedGameObject = target;
            try
            {
                var button = target._components.OfType<Button>().FirstOrDefault();
                if (button != null && button.interactable) { button.onClick.Invoke(); }
                var toggle = target._components.OfType<Toggle>().FirstOrDefault();
                if (toggle != null && toggle.interactable) { toggle.isOn = !toggle.isOn; }
                var trigger = target._components.OfType<EventTrigger>().FirstOrDefault();
                if (trigger != null)
                {
                    // Every entry of the EventTrigger runs on a click, whatever event type it was
                    // registered for, and each gets null as its event data. Unity's EventTrigger
                    // runs only the entries whose event ID matches the event, and passes them a
                    // BaseEventData.
                    foreach (var entry in trigger.triggers.ToList()) { entry.callback.Invoke(null); }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// A key (a KeyCode name) or mouse button (Mouse0, Mouse1, Mouse2) held down for the next frame.
        /// </summary>
        public static void PressKey(string name) { Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }

        /// <summary>
        /// What a button wired in the editor does: calls the public method on the script named (a
        /// type name) on the active object at path, or on its one live instance (active or not) when path is null.
        /// A single argument is converted to the method's parameter type.
        /// </summary>
        public static object Call(string path, string script, string method, string argument)
        {
            var target = path == null
                ? LiveObjects().SelectMany(g => g._components).Single(c => c.GetType().Name == script)
                : Find(path)._components.Single(c => c.GetType().Name == script);
            var info = target.GetType().GetMethods().Single(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
            var args = argument == null ? new object[0] : new[] { Convert(argument, info.GetParameters()[0].ParameterType) };
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// GameObject.Find for the player, where a part NAME#N of the path picks the N-th active
        /// child of that name (from 1), as a click picks one of several buttons made from one prefab.
        /// </summary>
        public static GameObject Find(string path)
        {
            if (!path.Contains("#")) { return GameObject.Find(path); }
            var parts = path.Split('/');
            var current = GameObject.Find(parts[0]);
            foreach (var part in parts.Skip(1))
            {
                var pick = part.Split('#');
                current = current?.transform.Children.Where(c => c.name == pick[0] && c.gameObject.activeInHierarchy)
                    .Select(c => c.gameObject).ElementAtOrDefault(pick.Length > 1 ? int.Parse(pick[1]) - 1 : 0);
            }
            return current;
        }

        private static object Convert(string value, Type type)
        {
            return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The active objects under path (or every scene root), one a line, indented by depth, with
        /// their texts, buttons and toggles.
        /// </summary>
        public static string Show(string path)
        {
            var roots = path == null
                ? LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy)
                : new[] { Find(path) }.Where(g => g != null);
            var lines = new List<string>();
            foreach (var root in roots) { Describe(root.transform, 0, lines); }
            return string.Join(Environment.NewLine, lines);
        }

        private static void Describe(Transform transform, int depth, List<string> lines)
        {
            var go = transform.gameObject;
            var line = new string(' ', depth * 2) + go.name;
            foreach (var text in go._components.OfType<Text>()) { line += " \"" + text.text + "\""; }
            foreach (var button in go._components.OfType<Button>()) { line += button.interactable ? " [button]" : " [button, disabled]"; }
            foreach (var toggle in go._components.OfType<Toggle>()) { line += toggle.isOn ? " [toggle on]" : " [toggle off]"; }
            lines.Add(line);
            foreach (var child in transform.Children.Where(c => c.gameObject.activeInHierarchy)) { Describe(child, depth + 1, lines); }
        }

        internal static SceneData SceneForNewObjects { get { return _loadingScene ?? _active; } }

        internal static SceneData ActiveScene { get { return _active; } }

        internal static IEnumerable<SceneData> LoadedScenes { get { return _scenes.Where(s => s != _dontDestroy); } }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return _scenes.SelectMany(s => s.roots.ToList()).SelectMany(r => r.transform.SelfAndDescendants(true)).Select(t => t.gameObject);
        }

        /// <summary>
        /// While a scene or a copy is being put together, no Awake runs; ActivateTree runs them once
        /// it is all in place.
        /// </summary>
        internal static IDisposable Loading(SceneData scene)
        {
            var previous = _loadingScene;
            _loadingDepth++;
            if (scene != null) { _loadingScene = scene; }
            return new Scope(() =>
            {
                _loadingDepth--;
                _loadingScene = previous;
            });
        }

        private class Scope : IDisposable
        {
            private readonly Action _end;
            public Scope(Action end) { _end = end; }
            public void Dispose() { _end(); }
        }

        internal static void KeepOnLoad(GameObject root)
        {
            if (root._scene == _dontDestroy) { return; }
            root._scene?.roots.Remove(root);
            root._scene = _dontDestroy;
            _dontDestroy.roots.Add(root);
        }

        #region Lifecycle

        private static readonly Dictionary<Type, int> _executionOrders = new Dictionary<Type, int>();

        private static int ExecutionOrder(MonoBehaviour mb)
        {
            int order;
            if (!_executionOrders.TryGetValue(mb.GetType(), out order))
            {
                var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(mb.GetType(), typeof(DefaultExecutionOrder));
                _executionOrders[mb.GetType()] = order = attribute == null ? 0 : attribute.order;
            }
            return order;
        }

        private static bool Running(MonoBehaviour mb)
        {
            return !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void ComponentAdded(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb == null || _loadingDepth > 0 || component.gameObject.scene == null) { return; }
            FillEditorFields(mb);
            if (component.gameObject.activeInHierarchy) { Activate(mb); }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (_loadingDepth > 0 || was == go.activeInHierarchy) { return; }
            if (was)
            {
                foreach (var mb in go.transform.SelfAndDescendants(true).SelectMany(t => t.gameObject._components.OfType<MonoBehaviour>()).ToList())
                {
                    Disable(mb);
                }
            }
            else
            {
                ActivateTree(go);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mb = behaviour as MonoBehaviour;
            if (mb == null || _loadingDepth > 0) { return; }
            if (mb.enabled && mb.gameObject.activeInHierarchy) { Activate(mb); }
            else { Disable(mb); }
        }

        /// <summary>
        /// Once a scene or a copy is in place: its scripts' editor fields, inactive ones too, then
        /// Awake and OnEnable on the active ones.
        /// </summary>
        internal static void ActivateTree(GameObject go)
        {
            if (_loadingDepth > 0 || go.scene == null) { return; }
            foreach (var mb in go.transform.SelfAndDescendants(true).SelectMany(t => t.gameObject._components.OfType<MonoBehaviour>()).ToList())
            {
                FillEditorFields(mb);
            }
            foreach (var t in go.transform.SelfAndDescendants(false).ToList())
            {
                foreach (var mb in t.gameObject._components.OfType<MonoBehaviour>().ToList())
                {
                    if (t.gameObject.activeInHierarchy) { Activate(mb); }
                }
            }
        }

        private static void Activate(MonoBehaviour mb)
        {
            if (mb._destroyed) { return; }
            if (!mb._awoken)
            {
                mb._awoken = true;
                _behaviours.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb._onEnabled && mb.gameObject.activeInHierarchy)
            {
                mb._onEnabled = true;
                Send(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            _coroutines.RemoveAll(c => c.owner == mb && !mb.gameObject.activeInHierarchy);
            if (mb._onEnabled)
            {
                mb._onEnabled = false;
                Send(mb, "OnDisable");
            }
        }

        /// <summary>
        /// Stands for what the editor set: each public field of a game script that holds an engine
        /// object (GameObject, an engine component, Sprite, AudioClip) and is still null gets a
        /// placeholder named after the field. A field that holds a game script is the roster's to
        /// point at the scene's own, or stays empty as the editor left it.
        /// </summary>
        private static void FillEditorFields(MonoBehaviour mb)
        {
            if (mb._filled || mb.GetType().Assembly == typeof(Engine).Assembly) { return; }
            mb._filled = true;
            foreach (var field in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var type = field.FieldType;
                if (field.GetValue(mb) != null || type.IsAbstract) { continue; }
                if (type == typeof(Sprite) || type == typeof(AudioClip))
                {
                    field.SetValue(mb, Resources.Load(field.Name, type));
                }
                else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Engine).Assembly)
                {
                    var placeholder = new GameObject(field.Name, null) { _placeholder = true };
                    placeholder.transform.Attach(mb.transform);
                    ActivateTree(placeholder);
                    field.SetValue(mb, type == typeof(GameObject) ? placeholder : (object)placeholder.GetComponent(type));
                }
            }
        }

        /// <summary>
        /// A message from native code: the method on each script of the named object.
        /// </summary>
        internal static void SendMessage(string objectName, string method, object argument)
        {
            var target = GameObject.Find(objectName);
            foreach (var mb in target._components.OfType<MonoBehaviour>().ToList()) { Send(mb, method, argument); }
        }

        /// <summary>
        /// The application gains or loses the focus: OnApplicationFocus on every live script.
        /// </summary>
        internal static void Focus(bool focus)
        {
            foreach (var mb in _behaviours.Where(b => !b._destroyed).ToList()) { Send(mb, "OnApplicationFocus", focus); }
        }

        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = mb.GetType().FullName + "." + message;
            MethodInfo method;
            if (!_messages.TryGetValue(key, out method))
            {
                for (var type = mb.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                _messages[key] = method;
            }
            if (method == null) { return; }
            try
            {
                var result = method.Invoke(mb, args);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update and Awake included. Unity runs only some messages, such as Start, as
                // coroutines, and reports an error for an Update that is one.
                if (result is IEnumerator) { StartCoroutine(mb, (IEnumerator)result); }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        #endregion

        #region Invoke and coroutines

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.owner == owner && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (var entry in _invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (entry.owner._destroyed || !_invokes.Contains(entry))
                {
                    _invokes.Remove(entry);
                    continue;
                }
                if (entry.repeat > 0) { entry.due += entry.repeat; }
                else { _invokes.Remove(entry); }
                Send(entry.owner, entry.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Step(coroutine);
            if (!coroutine.done) { _coroutines.Add(coroutine); }
            return coroutine;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in _coroutines.ToList())
            {
                if (coroutine.owner._destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    _coroutines.Remove(coroutine);
                    continue;
                }
                if (!_coroutines.Contains(coroutine) || !Ready(coroutine, endOfFrame)) { continue; }
                Step(coroutine);
                if (coroutine.done) { _coroutines.Remove(coroutine); }
            }
        }

        private static bool Ready(Coroutine coroutine, bool endOfFrame)
        {
            var wait = coroutine.wait;
            if (wait is WaitForEndOfFrame) { return endOfFrame; }
            if (endOfFrame) { return false; }
            if (wait == null) { return coroutine.frame < FrameCount; }
            if (wait is WaitForSeconds) { return Time.time >= coroutine.waitStart + ((WaitForSeconds)wait).seconds; }
            if (wait is WaitUntil) { return ((WaitUntil)wait).predicate(); }
            if (wait is WWW) { return ((WWW)wait).isDone; }
            if (wait is Coroutine) { return ((Coroutine)wait).done; }
            if (wait is AsyncOperation) { return ((AsyncOperation)wait).isDone; }
            // Any other yielded value, such as a number, counts as ready at once. So a coroutine
            // started during Update that yields one is stepped again in that same frame's
            // coroutine pass. Unity treats such a value like null and resumes it on the next
            // frame.
            return true;
        }

        private static void Step(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0)
            {
                var top = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    coroutine.stack.Clear();
                    break;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator)
                {
                    coroutine.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                coroutine.wait = top.Current;
                coroutine.frame = FrameCount;
                coroutine.waitStart = Time.time;
                return;
            }
            coroutine.done = true;
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) { return; }
            if (t > 0) { _destroyLater.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
            else if (!_destroyNow.Contains(obj)) { _destroyNow.Add(obj); }
        }

        private static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) { return; }
            var go = obj as GameObject;
            if (go == null)
            {
                var component = (Component)obj;
                DestroyComponent(component);
                component.gameObject._components.Remove(component);
                return;
            }
            var all = go.transform.SelfAndDescendants(true).ToList();
            foreach (var t in all)
            {
                foreach (var component in t.gameObject._components.ToList()) { DestroyComponent(component); }
                t.gameObject._destroyed = true;
            }
            go.transform.Detach();
        }

        private static void DestroyComponent(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                if (mb._awoken) { Send(mb, "OnDestroy"); }
                _invokes.RemoveAll(i => i.owner == mb);
                _coroutines.RemoveAll(c => c.owner == mb);
            }
            component._destroyed = true;
        }

        #endregion

        #region Scenes

        internal static void QueueSceneLoad(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            _sceneLoads.Add(new SceneLoad { name = name, mode = mode, operation = operation });
        }

        internal static void QueueSceneUnload(SceneData scene)
        {
            if (!_sceneUnloads.Contains(scene)) { _sceneUnloads.Add(scene); }
        }

        private static void DoLoad(SceneLoad load)
        {
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (var scene in LoadedScenes.ToList()) { UnloadNow(scene); }
            }
            var data = new SceneData { name = load.name };
            _scenes.Add(data);
            if (load.mode == LoadSceneMode.Single || _active == _dontDestroy) { _active = data; }
            using (Loading(data))
            {
                // sceneLoaded subscribers run inside the Loading scope, so they run before any
                // Awake or OnEnable of the new scene's objects. In Unity, sceneLoaded is raised
                // after those objects' Awake and OnEnable.
                SceneManager.RaiseSceneLoaded(new Scene(data), load.mode);
            }
            foreach (var root in data.roots.ToList()) { ActivateTree(root); }
            if (load.operation != null) { load.operation.isDone = true; }
        }

        private static void UnloadNow(SceneData scene)
        {
            foreach (var root in scene.roots.ToList()) { DestroyNow(root); }
            scene.loaded = false;
            _scenes.Remove(scene);
            if (_active == scene) { _active = LoadedScenes.LastOrDefault() ?? _dontDestroy; }
        }

        #endregion
    }
}
