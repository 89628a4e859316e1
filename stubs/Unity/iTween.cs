// Stand-in for the iTween tweening library: each call adds a tween to the object that moves the
// named value (position, scale, rotation, colour or alpha of UI graphics, a float for ValueTo) from
// its start to its target over "time" after "delay", with linear easing, then sets the target and
// calls "oncomplete". Callbacks are the delegates the game passes (Action, Action<object>,
// Action<float>); option keys come in either case. Looping tweens never complete. Punch, shake,
// stab, look and camera-fade tweens keep the value as it is and only run their time and callbacks.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInCubic, easeOutCubic, easeOutQuad, easeInOutQuad, easeInOutExpo, easeInOutBack, easeInOutBounce }

    public enum LoopType { none, loop, pingPong }

    private string _type;
    private Hashtable _args;
    private Func<Hashtable, Action<float>> _prepare;
    private Action<float> _apply;
    private float _time;
    private float _delay;
    private float _elapsed;
    private bool _started;
    private bool _reverse;
    private bool _stopped;
    private float _value;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) { table[args[i]] = args[i + 1]; }
        return table;
    }

    private static iTween Launch(GameObject target, Hashtable args, string type, Func<Hashtable, Action<float>> prepare)
    {
        foreach (var running in Running(target).Where(t => t._type == type)) { running.Stop(); }
        var options = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in args) { options[entry.Key] = entry.Value; }
        var tween = target.AddComponent<iTween>();
        tween._type = type;
        tween._args = options;
        tween._prepare = prepare;
        tween._time = options.ContainsKey("time") ? Convert.ToSingle(options["time"]) : 1f;
        tween._delay = options.ContainsKey("delay") ? Convert.ToSingle(options["delay"]) : 0f;
        return tween;
    }

    /// <summary>
    /// The object's running tweens.
    /// </summary>
    private static iTween[] Running(GameObject target)
    {
        return target._components.OfType<iTween>().Where(t => !t._stopped).ToArray();
    }

    private void Stop()
    {
        _stopped = true;
        Destroy(this);
    }

    private void Update()
    {
        if (_stopped) { return; }
        _elapsed += Time.deltaTime;
        if (!_started)
        {
            if (_elapsed < _delay) { return; }
            _started = true;
            _elapsed -= _delay;
            _apply = _prepare(_args);
            Callback("onstart");
        }
        var t = _time <= 0 ? 1 : Mathf.Clamp(_elapsed / _time, 0, 1);
        _apply(_reverse ? 1 - t : t);
        Callback("onupdate");
        if (t < 1) { return; }
        // iTween also takes the loop type as a string, but here only a LoopType value works and a
        // string throws InvalidCastException.
        var loop = _args.ContainsKey("looptype") ? (LoopType)_args["looptype"] : LoopType.none;
        _elapsed = 0;
        if (loop == LoopType.pingPong) { _reverse = !_reverse; }
        else if (loop == LoopType.none)
        {
            Stop();
            Callback("oncomplete");
        }
    }

    private void Callback(string key)
    {
        // iTween also takes a method name, sent as a message to the object or to the matching
        // target key; here a string or any other value does nothing.
        var callback = _args[key];
        if (callback is Action) { ((Action)callback)(); }
        else if (callback is Action<object>) { ((Action<object>)callback)(_args[key + "params"]); }
        else if (callback is Action<float>) { ((Action<float>)callback)(_value); }
    }

    #region Values

    private static float Lerp(float a, float b, float p) { return a + (b - a) * p; }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p)); }

    /// <summary>
    /// The target a table names: the vector under key (or a transform's position), else the x, y
    /// and z keys over the current value, each added to it when relative.
    /// </summary>
    private static Vector3 Target(Hashtable args, string key, Vector3 current, bool relative)
    {
        if (args[key] is Vector3) { return relative ? current + (Vector3)args[key] : (Vector3)args[key]; }
        if (args[key] is Vector2) { return relative ? current + (Vector3)(Vector2)args[key] : (Vector3)(Vector2)args[key]; }
        // For scale and rotation, iTween takes the transform's scale or rotation, but here a
        // Transform always gives its world position.
        if (args[key] is Transform) { return ((Transform)args[key]).position; }
        var result = current;
        if (args.ContainsKey("x")) { result.x = (relative ? current.x : 0) + Convert.ToSingle(args["x"]); }
        if (args.ContainsKey("y")) { result.y = (relative ? current.y : 0) + Convert.ToSingle(args["y"]); }
        if (args.ContainsKey("z")) { result.z = (relative ? current.z : 0) + Convert.ToSingle(args["z"]); }
        return result;
    }

    private static void Vector(GameObject target, Hashtable args, string type, string key, Func<Vector3> get, Action<Vector3> set, bool from, bool relative)
    {
        Launch(target, args, type, options =>
        {
            var start = get();
            var end = Target(options, key, start, relative);
            if (from) { var swap = start; start = end; end = swap; }
            return p => set(Lerp(start, end, p));
        });
    }

    private static void Position(GameObject target, Hashtable args, bool from, bool relative)
    {
        var transform = target.transform;
        if (args.Cast<DictionaryEntry>().Any(e => string.Equals((string)e.Key, "islocal", StringComparison.OrdinalIgnoreCase) && (bool)e.Value)) { Vector(target, args, "move", "position", () => transform.localPosition, v => transform.localPosition = v, from, relative); }
        else { Vector(target, args, "move", "position", () => transform.position, v => transform.position = v, from, relative); }
    }

    private static Graphic[] Graphics(GameObject target, Hashtable args)
    {
        var children = !args.ContainsKey("includechildren") || (bool)args["includechildren"];
        return children ? target.GetComponentsInChildren<Graphic>(true) : target._components.OfType<Graphic>().ToArray();
    }

    /// <summary>
    /// Colour tweens on the object's UI graphics: to or from the colour given, or only the alpha.
    /// </summary>
    private static void Colour(GameObject target, Hashtable args, bool from, bool alphaOnly)
    {
        Launch(target, args, "color", options =>
        {
            var graphics = Graphics(target, options);
            var starts = graphics.Select(g => g.color).ToArray();
            var alpha = options.ContainsKey("alpha") ? Convert.ToSingle(options["alpha"]) : options.ContainsKey("amount") ? Convert.ToSingle(options["amount"]) : 0f;
            var ends = starts.Select(c => alphaOnly ? new Color(c.r, c.g, c.b, alpha) : options["color"] is Color ? (Color)options["color"] : c).ToArray();
            return p =>
            {
                for (int i = 0; i < graphics.Length; i++)
                {
                    Color a = from ? ends[i] : starts[i], b = from ? starts[i] : ends[i];
                    graphics[i].color = new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
                }
            };
        });
    }

    private static void Timed(GameObject target, Hashtable args, string type)
    {
        Launch(target, args, type, options => p => { });
    }

    #endregion

    public static void MoveTo(GameObject target, Hashtable args) { Position(target, args, false, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Position(target, args, true, false); }
    /// <summary>
    /// iTween's MoveBy takes its offset under amount, but here that key is ignored and only x, y
    /// and z offset the position.
    /// </summary>
    public static void MoveBy(GameObject target, Hashtable args) { Position(target, args, false, true); }
    public static void MoveAdd(GameObject target, Hashtable args) { Position(target, args, false, true); }
    /// <summary>
    /// iTween's MoveUpdate steps toward the target on each call, but here it starts a full tween
    /// that replaces the last one.
    /// </summary>
    public static void MoveUpdate(GameObject target, Hashtable args) { Position(target, args, false, false); }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector(target, args, "scale", "scale", () => target.transform.localScale, v => target.transform.localScale = v, false, false);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector(target, args, "scale", "scale", () => target.transform.localScale, v => target.transform.localScale = v, true, false);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        // iTween rotates in world space unless islocal is set, but here rotation is always local
        // and islocal is ignored.
        Vector(target, args, "rotate", "rotation", () => target.transform.localEulerAngles, v => target.transform.localEulerAngles = v, false, false);
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Vector(target, args, "rotate", "rotation", () => target.transform.localEulerAngles, v => target.transform.localEulerAngles = v, true, false);
    }

    public static void ColorTo(GameObject target, Hashtable args) { Colour(target, args, false, false); }
    public static void ColorFrom(GameObject target, Hashtable args) { Colour(target, args, true, false); }
    public static void FadeTo(GameObject target, Hashtable args) { Colour(target, args, false, true); }
    public static void FadeFrom(GameObject target, Hashtable args) { Colour(target, args, true, true); }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        // iTween's from and to may also be vectors, colours or rects, but here only numbers
        // convert and other values throw.
        var from = Convert.ToSingle(args["from"]);
        var to = Convert.ToSingle(args["to"]);
        var tween = Launch(target, args, "value", null);
        tween._prepare = options => p => tween._value = Lerp(from, to, p);
    }

    public static void PunchPosition(GameObject target, Hashtable args) { Timed(target, args, "punch"); }
    public static void PunchRotation(GameObject target, Hashtable args) { Timed(target, args, "punch"); }
    public static void PunchScale(GameObject target, Hashtable args) { Timed(target, args, "punch"); }
    public static void ShakePosition(GameObject target, Hashtable args) { Timed(target, args, "shake"); }
    public static void Stab(GameObject target, Hashtable args) { Timed(target, args, "stab"); }
    public static void LookUpdate(GameObject target, Hashtable args) { Timed(target, args, "look"); }

    private static GameObject _cameraFade;

    public static void CameraFadeAdd()
    {
        if (_cameraFade == null) { _cameraFade = new GameObject("iTween Camera Fade"); }
    }

    public static void CameraFadeFrom(Hashtable args) { Timed(_cameraFade, args, "camera"); }
    public static void CameraFadeTo(Hashtable args) { Timed(_cameraFade, args, "camera"); }

    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        if (path.Length == 1) { return path[0].position; }
        // iTween curves through the points on a spline, but here the point moves on straight lines
        // between neighbours.
        var scaled = Mathf.Clamp(percent, 0, 1) * (path.Length - 1);
        var index = Math.Min((int)scaled, path.Length - 2);
        return Lerp(path[index].position, path[index + 1].position, scaled - index);
    }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    public static int Count(GameObject target) { return Running(target).Length; }

    public static int Count(GameObject target, string type)
    {
        return Running(target).Count(t => string.Equals(t._type, type, StringComparison.OrdinalIgnoreCase));
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in Running(target)) { tween.Stop(); }
    }

    public static void Stop(GameObject target, string type)
    {
        foreach (var tween in Running(target).Where(t => string.Equals(t._type, type, StringComparison.OrdinalIgnoreCase))) { tween.Stop(); }
    }
}
