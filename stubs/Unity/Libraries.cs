// Stand-ins for the libraries the game's scripts use besides the engine: the missing part of
// fastJSON (JSON, Reflection.GenericGetter) and ShareSDK's bundled MiniJSON, which hand on to
// Newtonsoft.Json; the ShareSDK plugin (cn.sharesdk.unity3d), whose share posts nothing anywhere and
// reports success once; and the Facebook.Unity namespace, which is only imported.
using System;
using System.Collections;
using Newtonsoft.Json;

namespace fastJSON
{
    public sealed class JSON
    {
        public static JSON Instance { get; } = new JSON();

        public string ToJSON(object obj) { return JsonConvert.SerializeObject(obj); }

        public object ToObject(string json, Type type) { return JsonConvert.DeserializeObject(json, type); }

        public T ToObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }

    public sealed class Reflection
    {
        public delegate object GenericGetter(object obj);
    }
}

public static class MiniJSON
{
    public static string jsonEncode(object json) { return JsonConvert.SerializeObject(json); }
}

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat = 22 }

    public enum ResponseState { Begin, Success, Fail, Cancel }

    public static class ContentType
    {
        public const int Image = 2;
    }

    public class ShareContent
    {
        internal readonly Hashtable content = new Hashtable();

        public void SetText(string text) { content["text"] = text; }
        public void SetTitle(string title) { content["title"] = title; }
        public void SetImagePath(string imagePath) { content["imageUrl"] = imagePath; }
        public void SetShareType(int shareType) { content["type"] = shareType; }
    }

    public class ShareSDK : UnityEngine.MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        private int _reqID;

        public EventHandler shareHandler;

        /// <summary>
        /// Nothing is posted: the handler hears once that the content was shared.
        /// </summary>
        public int ShareContent(PlatformType platform, ShareContent content)
        {
            _reqID++;
            shareHandler(_reqID, ResponseState.Success, platform, content.content);
            return _reqID;
        }
    }
}

namespace Facebook.Unity
{
    internal static class FacebookNamespace { }
}
