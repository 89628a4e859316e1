// Stand-in for the Unity engine's scenes (UnityEngine.SceneManagement), events (UnityEngine.Events),
// uGUI components (UnityEngine.UI) and event system (UnityEngine.EventSystems): only the members
// the game's scripts call. Nothing is drawn; the components keep their values and fire their events.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        private readonly Engine.SceneData _data;

        internal Scene(Engine.SceneData data) { _data = data; }

        public string name { get { return _data == null ? null : _data.name; } }

        public bool isLoaded { get { return _data != null && _data.loaded; } }

        internal Engine.SceneData data { get { return _data; } }

        public GameObject[] GetRootGameObjects() { return _data.roots.ToArray(); }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var handler = sceneLoaded;
            if (handler != null) { handler(scene, mode); }
        }

        /// <summary>
        /// The scene changes at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.QueueSceneLoad(sceneName, mode, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            Engine.QueueSceneLoad(sceneName, mode, operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Engine.QueueSceneUnload(scene.data);
            // Unity's operation finishes over later frames, but this one reports isDone at once,
            // even though the unload is only queued.
            return new AsyncOperation { isDone = true };
        }

        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.LoadedScenes.FirstOrDefault(s => s.name == name));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class SocialNamespace { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();

        internal abstract IEnumerable<Delegate> Listeners { get; }

        internal abstract void Add(Delegate call);

        /// <summary>
        /// The event for a copy of a prefab: a listener on a script of the prefab calls that
        /// script's copy, as the editor's wiring does.
        /// </summary>
        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var call in Listeners)
            {
                Object target;
                if (call.Target is Object && map.TryGetValue((Object)call.Target, out target))
                {
                    copy.Add(Delegate.CreateDelegate(call.GetType(), target, call.Method));
                }
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        internal override IEnumerable<Delegate> Listeners { get { return _listeners; } }

        internal override void Add(Delegate call) { _listeners.Add((UnityAction)call); }

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        /// <summary>
        /// Unity's RemoveAllListeners leaves the listeners wired in the editor in place, but this
        /// one clears them all, including those CopyFor adds for a prefab copy.
        /// </summary>
        public override void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList()) { listener(); }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        internal override IEnumerable<Delegate> Listeners { get { return _listeners; } }

        internal override void Add(Delegate call) { _listeners.Add((UnityAction<T0>)call); }

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

        public override void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToList()) { listener(arg0); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// One event system for the whole program; currentSelectedGameObject is the object last clicked.
    /// </summary>
    public class EventSystem
    {
        /// <summary>
        /// In Unity, EventSystem is a component and current is the active one, which is null when
        /// the scene has none; here it is one plain object that is never null.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();

        public GameObject currentSelectedGameObject { get; internal set; }
    }

    public class BaseEventData { }

    public enum EventTriggerType { PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;

        public void SetNativeSize()
        {
            if (sprite != null) { rectTransform.sizeDelta = sprite.textureRect.size; }
        }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
    }

    public struct SpriteState
    {
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }

        private bool _isOn;

        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();

        public ToggleGroup group { get; set; }

        /// <summary>
        /// A change fires onValueChanged. In a group, the toggle turned on turns the others off,
        /// and the one that is on stays on.
        /// </summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (!value && group != null && !group.Toggles.Any(t => t != this && t.isOn)) { return; }
                if (_isOn == value) { return; }
                _isOn = value;
                if (value && group != null)
                {
                    foreach (var other in group.Toggles.Where(t => t != this)) { other.isOn = false; }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// The toggles whose group it is; at most one of them is on.
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        internal IEnumerable<Toggle> Toggles
        {
            get { return Engine.LiveObjects().SelectMany(g => g._components.OfType<Toggle>()).Where(t => t.group == this).ToList(); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : Events.UnityEvent<float> { }

        private float _value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;

        public SliderEvent onValueChanged { get; private set; } = new SliderEvent();

        /// <summary>
        /// Kept within minValue..maxValue; a change fires onValueChanged.
        /// </summary>
        public float value
        {
            get { return _value; }
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped) { return; }
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        private RectTransform _content;

        /// <summary>
        /// Viewport/Content under the scroll view, as the editor makes it.
        /// </summary>
        public RectTransform content
        {
            // Unity returns the RectTransform assigned to content, which code may also set; here
            // it can only be read, is found by path once and cached, and a failed lookup gives
            // null and is tried again on the next read.
            get { return _content ?? (_content = (RectTransform)transform.Find("Viewport/Content")); }
        }

        public Vector2 normalizedPosition { get; set; }
    }
}
