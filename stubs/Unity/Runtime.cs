// Stand-in for the rest of the Unity engine the game's scripts use: time, coroutine waits, logging,
// the application and platform, input, preferences, JSON, resources and assets, HTTP (WWW), and the
// parts that need a device here (sound, animation, camera, the Android bridge), which keep what is
// set on them and do nothing else.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float waitStart;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;

        public bool isDone { get; internal set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log, ""); }

        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }

        public static void LogError(object message) { Write(message, LogType.Error, Environment.StackTrace); }

        /// <summary>
        /// Internal in this stub; Unity's Debug.LogException is public.
        /// </summary>
        internal static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace, LogType.Exception, exception.StackTrace ?? "");
        }

        private static void Write(object message, LogType type, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum RuntimePlatform { WindowsEditor, LinuxPlayer, WebGLPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { ChineseSimplified }

    public enum DeviceType { Desktop }

    public enum Space { World, Self }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) { handler(condition, stackTrace, type); }
        }

        /// <summary>
        /// Fixed values in this stub, as are platform, isEditor and isMobilePlatform below; Unity
        /// reads them from the build settings and the running device.
        /// </summary>
        public static string version { get { return "1.0"; } }

        public static string productName { get { return "Game"; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isEditor { get { return false; } }

        public static bool isMobilePlatform { get { return false; } }

        public static string dataPath { get { return AppContext.BaseDirectory; } }

        public static string persistentDataPath { get { return Engine.DataPath; } }

        /// <summary>
        /// Always reachable over a local network here, and the language below is always
        /// ChineseSimplified, whatever the machine's connection or language; Unity asks the device
        /// for both.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }

        /// <summary>
        /// Only prints the address to the console; Unity opens it in the browser or the app that
        /// handles it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public enum KeyCode { A, D, E, L, R, W, Escape, F1, Mouse0, Mouse1, Mouse2 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();

        /// <summary>
        /// Down during the next frame, up during the one after.
        /// </summary>
        internal static void Press(KeyCode key) { _pressed.Add(key); }

        internal static void EndFrame()
        {
            _up.Clear();
            _up.UnionWith(_down);
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        /// <summary>
        /// Keys come only from Press here, not from a keyboard or mouse; Unity reads the device.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }

        /// <summary>
        /// fullscreen is ignored and only the stored sizes change; Unity resizes the real window,
        /// and width and height start at 1280 by 720 here rather than at the display's size.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Kept in the data folder, so it stays the same for this machine's player.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Engine.DataPath, "device-id");
                if (!File.Exists(path)) { File.WriteAllText(path, Guid.NewGuid().ToString("N")); }
                return File.ReadAllText(path);
            }
        }

        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    /// <summary>
    /// Persists to a JSON file in the data folder on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values = new Dictionary<string, object>();

        private static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            _values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : new Dictionary<string, object>();
        }

        private static void Set(string key, object value)
        {
            _values[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(_values));
        }

        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static string GetString(string key) { return HasKey(key) ? Convert.ToString(_values[key]) : ""; }
        public static int GetInt(string key) { return HasKey(key) ? Convert.ToInt32(_values[key]) : 0; }
        public static float GetFloat(string key) { return HasKey(key) ? Convert.ToSingle(_values[key]) : 0; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
    }

    /// <summary>
    /// Writes and reads public fields, as the engine's serializer does.
    /// </summary>
    public static class JsonUtility
    {
        private class FieldsOnly : DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Only public instance fields here; Unity's JsonUtility also writes private fields
                // marked SerializeField.
                return objectType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Cast<System.Reflection.MemberInfo>().ToList();
            }
        }

        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, _settings); }

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, _settings); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// A blank image of the texture's size, as PNG.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(new byte[width * 4], 0, width * 4);
            }
            var packed = new MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0 };
            BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(width)).CopyTo(header, 0);
            BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(height)).CopyTo(header, 4);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(data.Length)), 0, 4);
            png.Write(body, 0, body.Length);
            png.Write(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((int)Crc32(body))), 0, 4);
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            }
            return ~crc;
        }
    }

    /// <summary>
    /// Blank art: a sprite has a name and a size and nothing to draw.
    /// </summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }

        public Rect textureRect { get { return new Rect(0, 0, texture.width, texture.height); } }
    }

    /// <summary>
    /// A silent clip with a short nominal length, as long as a spoken line, for what waits on it.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get { return 1.5f; } }
    }

    /// <summary>
    /// Resources: a text asset is the real file under the program's Resources folder; any sprite,
    /// clip, texture or prefab path gives a blank placeholder (a prefab is a template object, the
    /// same one on every load).
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> _templates = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            var name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var directory = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                var file = Directory.Exists(directory) ? Directory.GetFiles(directory, name + ".*").FirstOrDefault() : null;
                if (file != null) { return new TextAsset { name = name, text = File.ReadAllText(file) }; }
                if (type == typeof(TextAsset)) { return null; }
            }
            // Unity's Resources.Load gives null when no asset is at the path; here a sprite, clip
            // or texture is made for any path.
            if (type == typeof(Sprite)) { return BlankSprite(name); }
            if (type == typeof(AudioClip)) { return new AudioClip { name = name }; }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object)) { return new Texture2D { name = name, width = 100, height = 100 }; }
            GameObject template;
            if (!_templates.TryGetValue(path, out template))
            {
                template = new GameObject(name, null) { _placeholder = true };
                _templates[path] = template;
            }
            return type == typeof(GameObject) ? template : (Object)template.GetComponent(type);
        }

        /// <summary>
        /// A folder of sprites: sixteen blank frames.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Enumerable.Range(0, 16).Select(i => (T)(Object)BlankSprite(Path.GetFileName(path) + "_" + i)).ToArray();
        }

        private static Sprite BlankSprite(string name)
        {
            return new Sprite { name = name, texture = new Texture2D { name = name, width = 100, height = 100 } };
        }
    }

    /// <summary>
    /// Real HTTP through HttpClient, which follows the machine's http_proxy setting.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly Task<HttpResponseMessage> _request;
        private string _text;
        private string _error;

        public WWW(string url)
        {
            _request = _client.GetAsync(url);
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            foreach (var header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            _request = _client.SendAsync(message);
        }

        public bool isDone
        {
            get
            {
                if (!_request.IsCompleted) { return false; }
                if (_text == null && _error == null)
                {
                    if (_request.IsFaulted) { _error = _request.Exception.GetBaseException().Message; _text = ""; }
                    else
                    {
                        var response = _request.Result;
                        _text = response.Content.ReadAsStringAsync().Result;
                        if (!response.IsSuccessStatusCode) { _error = (int)response.StatusCode + " " + response.ReasonPhrase; }
                    }
                }
                return true;
            }
        }

        public string error { get { return isDone ? _error : null; } }

        public string text { get { return isDone ? _text : ""; } }
    }

    /// <summary>
    /// No device here: a Java object keeps what was made and answers calls with nothing; the
    /// player's current activity is GameActivity.
    /// </summary>
    public class AndroidJavaObject
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return fieldName == "currentActivity" ? (FieldType)(object)GameActivity.Current : Answer<FieldType>(fieldName);
        }

        public virtual void Call(string methodName, params object[] args) { }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }

        private static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) { return (T)(object)new AndroidJavaObject(name); }
            if (typeof(T) == typeof(string)) { return (T)(object)name; }
            return default(T);
        }
    }

    /// <summary>
    /// Stands in for the game's Android activity, the native side of payment and sharing: it keeps
    /// the name of the object that takes its callbacks; a pay call returns its result to that
    /// object as native code does, and an activity it starts (the share chooser) takes the focus
    /// and gives it back.
    /// </summary>
    internal class GameActivity : AndroidJavaObject
    {
        internal static readonly GameActivity Current = new GameActivity();

        private string _callbackObject;

        private GameActivity() : base("currentActivity") { }

        public override void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "SetUnityCallBack":
                    _callbackObject = (string)args[0];
                    break;
                case "OnPay":
                    Engine.SendMessage(_callbackObject, "AiBeiPayCallBack", args[0]);
                    break;
                case "startActivity":
                    Engine.Focus(false);
                    Engine.Focus(true);
                    break;
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
        public void PlayDelayed(float delay) { }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { }
        public void Pause() { }
        public void UnPause() { }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class Animator : Behaviour
    {
        public void SetFloat(string name, float value) { }
        public void SetTrigger(string name) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Canvas : Behaviour { }

    public class CanvasRenderer : Component { }
}
