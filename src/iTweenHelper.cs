/*
 * Adds extension methods that start iTween animations on a GameObject, each building an iTween
 * argument table from its parameters. Start, update and complete callbacks are registered
 * beforehand with the Attach methods and held per GameObject. The next tween started through this
 * class moves them into its argument table and removes them, so a callback fires for one tween
 * only. UI fades work on a black mask image added as a child, and the path helpers use a
 * transform's children as path nodes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// iTween helper. GameObject Extension
/// 
/// Definition: iTween extension is equal to animation module, you can use this moudule to controll sprite's binormal property, to achieve visual effect.
/// 
/// 英文文档详见: http://itween.pixelplacement.com/documentation.php#
/// </summary>
public static class iTweenHelper
{
    #region 字段
    /// <summary>
    /// Pending callbacks keyed by GetInstanceID, at most one per GameObject in each table; a later
    /// Attach call replaces the earlier one.
    /// </summary>
    static Dictionary<int, iTweenEvent> _startEvents = new Dictionary<int, iTweenEvent>();
    static Dictionary<int, iTweenEvent> _updateEvents = new Dictionary<int, iTweenEvent>();
    static Dictionary<int, iTweenEvent> _completeEvents = new Dictionary<int, iTweenEvent>();

    /// <summary>
    /// Holds either a plain callback or a callback plus its argument; which one is used depends
    /// on which of the two was registered.
    /// </summary>
    class iTweenEvent
    {
        public Action EventAction;
        public Action<System.Object> EventActionWithParam;
        /// <summary>
        /// Passed to iTween as the matching params value next to EventActionWithParam; may be null.
        /// </summary>
        public System.Object Param;
    }
    #endregion

    #region 外部基础接口
    /// <summary>
    /// 游戏物体是否含有动画效果.
    /// </summary>
    public static bool HasiTween(this GameObject go, string actionName = null)
    {
        // A null or empty name counts every tween on the object; otherwise only tweens of that
        // type are counted.
        if (string.IsNullOrEmpty(actionName))
        {
            return iTween.Count(go) > 0;
        }

        return iTween.Count(go, actionName) > 0;
    }

    /// <summary>
    /// 停止游戏物体正在运行的动画效果.
    /// </summary>
    public static void StopiTween(this GameObject go, string actionName = null)
    {
        // As in HasiTween, an empty name stops every tween on the object.
        if (string.IsNullOrEmpty(actionName))
        {
            iTween.Stop(go);
        }
        else
            iTween.Stop(go, actionName);
    }

    /// <summary>
    /// 添加动画开始事件.
    /// </summary>
    public static void AttachiTweenStartEvent(this GameObject go, Action callback)
    {
        // Must be called before the tween method: the event waits until the next tween started
        // through this class picks it up, and a tween already running is not changed.
        _addEventCore(go, new iTweenEvent() {EventAction = callback }, _startEvents);
    }

    /// <summary>
    /// 添加动画开始事件.
    /// </summary>
    public static void AttachiTweenStartEvent(this GameObject go, Action<System.Object> callback, System.Object param)
    {
        // Param is what callback receives when iTween raises the start event.
        _addEventCore(go, new iTweenEvent() { EventActionWithParam = callback, Param = param }, _startEvents);
    }

    /// <summary>
    /// 添加动画更新事件.
    /// </summary>
    public static void AttachiTweenUpdateEvent(this GameObject go, Action callback)
    {
        _addEventCore(go, new iTweenEvent() { EventAction = callback }, _updateEvents);
    }

    /// <summary>
    /// 添加动画更新事件.
    /// </summary>
    public static void AttachiTweenUpdateEvent(this GameObject go, Action<System.Object> callback, System.Object param)
    {
        _addEventCore(go, new iTweenEvent() { EventActionWithParam = callback, Param = param }, _updateEvents);
    }

    /// <summary>
    /// 添加动画结束事件.
    /// </summary>
    public static void AttachiTweenCompleteEvent(this GameObject go, Action callback)
    {
        _addEventCore(go, new iTweenEvent() { EventAction = callback }, _completeEvents);
    }

    /// <summary>
    /// 添加动画结束事件.
    /// </summary>
    public static void AttachiTweenCompleteEvent(this GameObject go, Action<System.Object> callback, System.Object param)
    {
        _addEventCore(go, new iTweenEvent() { EventActionWithParam = callback, Param = param }, _completeEvents);
    }

    /// <summary>
    /// 清空游戏物体的所有动画事件.
    /// </summary>
    public static void ClearAllEvents(this GameObject go)
    {
        // Drops callbacks not yet picked up; callbacks already moved into a tween's arguments are
        // not affected.
        int goinstId = go.GetInstanceID();

        _startEvents.Remove(goinstId);
        _updateEvents.Remove(goinstId);
        _completeEvents.Remove(goinstId);
    }

    /// <summary>
    /// 重置iTween模块.
    /// </summary>
    public static void Reset()
    {
        // Clears pending callbacks for every GameObject at once.
        _startEvents.Clear();
        _updateEvents.Clear();
        _completeEvents.Clear();
    }

    private static void _addEventCore(GameObject go, iTweenEvent eve, Dictionary<int, iTweenEvent> dict)
    {
        int goinstId = go.GetInstanceID();

        // Both branches end the same way: the new event replaces any earlier one for the object.
        if (dict.ContainsKey(goinstId))
            dict[goinstId] = eve;
        else
            dict.Add(goinstId, eve);
    }

    /// <summary>
    /// Each attach step consumes its table entry, so a second call for the same object adds no
    /// callbacks.
    /// </summary>
    private static void _attachAllEvents(GameObject go, Hashtable args)
    {
        _attachStartEvent(go, args);
        _attachUpdateEvent(go, args);
        _attachCompleteEvent(go, args);
    }

    private static void _attachStartEvent(GameObject go, Hashtable args)
    {
        int goinstId = go.GetInstanceID();

        if (_startEvents.ContainsKey(goinstId))
        {
            var eve = _startEvents[goinstId];
            // If the table already held these keys, Hashtable.Add would throw on the duplicate, so
            // they are removed first and the stored event takes their place.
            args.Remove("onstart");
            args.Remove("onstartparams");

            // The overload the callback was registered with decides, whatever the param.
            if (eve.EventActionWithParam == null)
            {
                args.Add("onstart", eve.EventAction);
            }
            else
            {
                args.Add("onstart", eve.EventActionWithParam);
                args.Add("onstartparams", eve.Param);
            }

            // Removed so the callback belongs to this tween only; the next tween starts without it
            // unless it is attached again.
            _startEvents.Remove(goinstId);
        }
    }

    private static void _attachUpdateEvent(GameObject go, Hashtable args)
    {
        int goinstId = go.GetInstanceID();

        if (_updateEvents.ContainsKey(goinstId))
        {
            var eve = _updateEvents[goinstId];
            // Removing onupdate here is what lets a pending update event replace the updateFunc
            // that ValueTo puts in its arguments.
            args.Remove("onupdate");
            args.Remove("onupdateparams");

            if (eve.EventActionWithParam == null)
            {
                args.Add("onupdate", eve.EventAction);
            }
            else
            {
                args.Add("onupdate", eve.EventActionWithParam);
                args.Add("onupdateparams", eve.Param);
            }

            _updateEvents.Remove(goinstId);
        }
        
    }

    private static void _attachCompleteEvent(GameObject go, Hashtable args)
    {
        int goinstId = go.GetInstanceID();

        if (_completeEvents.ContainsKey(goinstId))
        {
            var eve = _completeEvents[goinstId];
            args.Remove("oncomplete");
            args.Remove("oncompleteparams");

            if (eve.EventActionWithParam == null)
            {
                args.Add("oncomplete", eve.EventAction);
            }
            else
            {
                args.Add("oncomplete", eve.EventActionWithParam);
                args.Add("oncompleteparams", eve.Param);
            }

            _completeEvents.Remove(goinstId);
        }
    }
    #endregion

    public static void AccurateLob(this GameObject go, float lobHeight, float lobTime, Vector3 targetPosition)
    {
        // Peak point is the midpoint of start and target raised by lobHeight; from (0,0,0) to
        // (4,0,0) with lobHeight 2 it is (2,2,0).
        Vector3 v3Mid = (go.transform.position + targetPosition) / 2 + Vector3.up * lobHeight;

        // The first half rises with easeOutQuad over lobTime / 2 and takes only the start event.
        Hashtable args1 = iTween.Hash("position", v3Mid, "time", lobTime / 2, "easetype", iTween.EaseType.easeOutQuad);
        iTweenHelper._attachStartEvent(go, args1);
        iTween.MoveTo(go, args1);

        // The second half is delayed by lobTime / 2 so it begins as the first ends, falls with
        // easeInCubic and takes only the complete event; a pending update event stays stored for
        // the next tween.
        Hashtable args2 = iTween.Hash("position", targetPosition, "time", lobTime / 2, "delay", lobTime / 2, "easetype", iTween.EaseType.easeInCubic);
        iTweenHelper._attachCompleteEvent(go, args2);
        iTween.MoveTo(go, args2);
    }
    /// <summary>
    /// 使用iTween沿直线移动到目标.
    /// </summary>
    public static void MoveTo(this GameObject go, Vector3 targetPosition, float time = 1.0f, float delay = 0f, iTween.EaseType easetype = iTween.EaseType.easeInOutQuad)
    {
        Hashtable args = iTween.Hash("position", targetPosition, "time", time, "delay", delay, "easetype", easetype);
        _attachAllEvents(go, args);
        iTween.MoveTo(go, args);
    }

    /// <summary>
    /// 使用iTween从起始位置沿直线移动回当前位置.
    /// </summary>
    public static void MoveFrom(this GameObject go, Vector3 startPosition, float time = 1.0f, float delay = 0f, iTween.EaseType easetype = iTween.EaseType.easeInOutQuad)
    {
        Hashtable args = iTween.Hash("position", startPosition, "time", time, "delay", delay, "easetype", easetype);
        // A from-tween: the object jumps to startPosition and animates back to where it was.
        _attachAllEvents(go, args);
        iTween.MoveFrom(go, args);
    }

    public static void MoveByPath(this GameObject go, Vector3[] path, float time, bool orienttopath = true, float looktime = 0.6f, iTween.EaseType easetype = iTween.EaseType.linear)
    {
        // The path array goes to iTween as is; with orienttopath the object turns to face along
        // the path, taking looktime to do so.
        Hashtable args = iTween.Hash("path", path, "time", time, "orienttopath", orienttopath, "looktime", looktime, "easetype", easetype);
        _attachAllEvents(go, args);
        iTween.MoveTo(go, args);
    }

    /// <summary>
    /// 使用iTween往偏移方向移动.
    /// </summary>
    public static void MoveOffset(this GameObject go, Vector3 offset, float time, float delay, bool pingpong = false, iTween.EaseType easetype = iTween.EaseType.linear)
    {
        // Offsets go through MoveAdd, so they are added to the current position rather than naming
        // a destination; pingpong makes the move go back and forth.
        Hashtable args = iTween.Hash("x", offset.x, "y", offset.y, "z", offset.z, "time", time, "delay", delay, "easetype", easetype);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.MoveAdd(go, args);
    }

    public static void LocalMoveTo(this GameObject go, Vector3 targetPosition, float time = 0.6f, float delay = 0f, bool pingpong = false, iTween.EaseType easetype = iTween.EaseType.easeOutCubic)
    {
        // islocal makes targetPosition a local position relative to the parent.
        Hashtable args = iTween.Hash("position", targetPosition, "time", time, "delay", delay, "islocal", true, "easetype", easetype);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.MoveTo(go, args);
    }

    public static void LocalMoveFrom(this GameObject go, Vector3 targetPosition, float time = 0.6f, float delay = 0f, bool pingpong = false, iTween.EaseType easetype = iTween.EaseType.easeOutCubic)
    {
        // Starts at targetPosition in local space and returns to the current local position.
        Hashtable args = iTween.Hash("position", targetPosition, "time", time, "delay", delay, "islocal", true, "easetype", easetype);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.MoveFrom(go, args);
    }

    public static void ScaleTo(this GameObject go, Vector3 scale, float time = 0.6f, float delay = 0f, bool pingpong = false, iTween.EaseType ease = iTween.EaseType.easeOutCubic)
    {
        // With pingpong the scaling keeps going back and forth instead of ending once.
        Hashtable args = iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", ease);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.ScaleTo(go, args);
    }

    public static void ScaleFrom(this GameObject go, Vector3 scale, float time = 0.6f, float delay = 0f, bool pingpong = false, iTween.EaseType ease = iTween.EaseType.easeOutCubic)
    {
        Hashtable args = iTween.Hash("scale", scale, "time", time, "delay", delay, "easetype", ease);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.ScaleFrom(go, args);
    }

    public static void RotateTo(this GameObject go, Vector3 rotation, float time = 0.6f, float delay = 0f, bool loop = false, iTween.EaseType ease = iTween.EaseType.easeOutCubic)
    {
        // loop restarts the rotation from the beginning each cycle, unlike the back-and-forth
        // pingpong used by the move and scale methods.
        Hashtable args = iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", ease);
        if (loop)
        {
            args.Add("looptype", iTween.LoopType.loop);
        }

        _attachAllEvents(go, args);
        iTween.RotateTo(go, args);
    }

    public static void RotateFrom(this GameObject go, Vector3 rotation, float time = 0.6f, float delay = 0f, bool loop = false, iTween.EaseType ease = iTween.EaseType.easeOutCubic)
    {
        Hashtable args = iTween.Hash("rotation", rotation, "time", time, "delay", delay, "easetype", ease);
        if (loop)
        {
            args.Add("looptype", iTween.LoopType.loop);
        }

        _attachAllEvents(go, args);
        iTween.RotateFrom(go, args);
    }

    public static void ShakePosition(this GameObject go, Vector3 shakeOffset, float time = 0.8f, float delay = 0f)
    {
        // Each axis of shakeOffset is the size of the shake on that axis.
        Hashtable args = iTween.Hash("x", shakeOffset.x, "y", shakeOffset.y, "z", shakeOffset.z, "time", time, "delay", delay);

        _attachAllEvents(go, args);
        iTween.ShakePosition(go, args);
    }

    public static void UIFadeIn(this GameObject go, float time = 0.6f, float delay = 0f, bool pingpong = false)
    {
        // The tween runs on the mask, not on go, whose id only serves to find pending events. The
        // mask starts opaque black and fades to alpha 0, revealing go, and is destroyed 0.1
        // seconds after delay + time.
        GameObject mask = _addUIMask(go, delay + time);
        Hashtable args = iTween.Hash("alpha", 0, "time", time, "delay", delay);

        if (pingpong)
            args.Add("looptype", iTween.LoopType.pingPong);

        _attachAllEvents(go, args);
        iTween.FadeTo(mask, args);
    }

    public static void UIFadeOut(this GameObject go, float time = 0.6f, float delay = 0f, bool pingpong = false)
    {
        // Here the mask fades from alpha 0 up to its opaque black, covering go, and is kept. delay
        // + time is the mask time, so with the defaults 0 and 0.6 the loading call gets 0.5.
        GameObject mask = _addUIMask(go, delay + time, false);
        Hashtable args = iTween.Hash("alpha", 0, "time", time, "delay", delay);

        if (pingpong)
            args.Add("looptype", iTween.LoopType.pingPong);

        _attachAllEvents(go, args);
        iTween.FadeFrom(mask, args);
    }

    private static GameObject _addUIMask(GameObject parent, float time, bool isDestroy = true)
    {
        GameObject goMask = new GameObject("iTweenMask");
        goMask.AddComponent(typeof(CanvasRenderer));
        goMask.AddComponent(typeof(UnityEngine.UI.Image));
        goMask.GetComponent<UnityEngine.UI.Image>().color = Color.black;
        goMask.transform.SetParent(parent.transform, false);

        //设置大小保持一致
        // Needs a RectTransform on the parent; matching sizeDelta makes the mask cover the
        // parent's rect.
        goMask.GetComponent<RectTransform>().sizeDelta = parent.GetComponent<RectTransform>().sizeDelta;

        if (isDestroy)
        {
            // Destroyed 0.1 seconds after the given time, which already includes any delay.
            GameObject.Destroy(goMask, time + 0.1f);
        }
        else
        {
            // Instead of destroying the mask, Timer.Repeater is given time - 0.1 and an action
            // that shows the loading indicator.
            Timer.Repeater(time-0.1f, () => {
                GameMenuManage.Instance.ShowLoading(true);
            });
        }
        return goMask;
    }

    public static void FadeFrom(this GameObject go, float alpha = 1.0f, float time = 0.6f, float delay = 0f, bool pingpong = false, bool includechildren = true)
    {
        // includechildren makes iTween fade child renderers too; the object jumps to alpha and
        // returns to its current alpha.
        Hashtable args = iTween.Hash("alpha", alpha, "time", time, "delay", delay, "includechildren", includechildren);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.FadeFrom(go, args);
    }

    public static void FadeTo(this GameObject go, float alpha = 0, float time = 0.6f, float delay = 0f, bool pingpong = false, bool includechildren = true)
    {
        // With the default alpha 0 the object fades out.
        Hashtable args = iTween.Hash("alpha", alpha, "time", time, "delay", delay, "includechildren", includechildren);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.FadeTo(go, args);
    }

    public static void FadeFromColor(this GameObject go, Color color, float time = 1.5f, float delay = 0f)
    {
        // ColorFrom: the object jumps to color and returns to its current color.
        Hashtable args = iTween.Hash("color", color, "time", time, "delay", delay);

        _attachAllEvents(go, args);
        iTween.ColorFrom(go, args);
    }

    public static void FadeToColor(this GameObject go, Color color, float time = 1.5f, float delay = 0f)
    {
        Hashtable args = iTween.Hash("color", color, "time", time, "delay", delay);

        _attachAllEvents(go, args);
        iTween.ColorTo(go, args);
    }

    public static void CameraFadeIn(this GameObject go, float time = 1f, float delay = 0f)
    {
        // CameraFadeAdd sets up iTween's camera fade object that the camera fade calls work on; go
        // only serves to find pending events. The fade starts at amount 1, fully covered, and
        // returns to the current amount.
        iTween.CameraFadeAdd();

        Hashtable args = iTween.Hash("amount", 1f, "time", time, "delay", delay);

        _attachAllEvents(go, args);
        iTween.CameraFadeFrom( args);
    }

    public static void CameraFadeOut(this GameObject go, float time = 1f, float delay = 0f)
    {
        iTween.CameraFadeAdd();

        Hashtable args = iTween.Hash("amount", 1f, "time", time, "delay", delay);

        _attachAllEvents(go, args);
        // Ends at amount 1, fully covered.
        iTween.CameraFadeTo( args);
    }

    public static void ColorTo(this GameObject go, Color color, float time = 0.6f, float delay = 0f, bool pingpong = false)
    {
        Hashtable args = iTween.Hash("color", color, "time", time, "delay", delay);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.ColorTo(go, args);
    }

    public static void ColorFrom(this GameObject go, Color color, float time = 0.6f, float delay = 0f, bool pingpong = false)
    {
        Hashtable args = iTween.Hash("color", color, "time", time, "delay", delay);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);
        iTween.ColorFrom(go, args);
    }

    public static void FollowPosition(this GameObject go, Vector3 destination, float time = 1.0f)
    {
        // MoveUpdate moves a step toward destination on each call and is meant to be called every
        // frame; pending events are not attached, so they stay stored.
        Hashtable args = iTween.Hash("position", destination, "time", time);

        iTween.MoveUpdate(go, args);
    }

    public static void LookPosition(this GameObject go, Vector3 destination, float time = 2.0f)
    {
        // Same per-frame use for turning toward destination; pending events are left stored here
        // too.
        Hashtable args = iTween.Hash("looktarget", destination, "time", time);

        iTween.LookUpdate(go, args);
    }

    public static void PlayAudio(this GameObject go, AudioClip audio, float delay = 0f, float volume = 1f, float pitch = 1f)
    {
        // Stab plays the clip once with the given volume and pitch after delay.
        Hashtable args = iTween.Hash("audioclip", audio, "delay", delay, "volume", volume, "pitch", pitch);

        _attachAllEvents(go, args);
        iTween.Stab(go, args);
    }

    public static void PunchPosition(this GameObject go, Vector3 offset, float time = 1f, float delay = 0f, bool loop = false)
    {
        // Punch offsets are in world space; the object wobbles back to its starting position after
        // the punch.
        Hashtable args = iTween.Hash("x", offset.x, "y", offset.y, "z", offset.z, "delay", delay, "time", time, "space", Space.World);
        if (loop)
        {
            args.Add("looptype", iTween.LoopType.loop);
        }

        _attachAllEvents(go, args);
        iTween.PunchPosition(go, args);
    }

    public static void PunchRotation(this GameObject go, Vector3 offset, float time = 1f, float delay = 0f, bool loop = false)
    {
        Hashtable args = iTween.Hash("x", offset.x, "y", offset.y, "z", offset.z, "delay", delay, "time", time, "space", Space.World);
        if (loop)
        {
            args.Add("looptype", iTween.LoopType.loop);
        }

        _attachAllEvents(go, args);
        iTween.PunchRotation(go, args);
    }

    public static void PunchScale(this GameObject go, Vector3 offset, float time = 1f, float delay = 0f, bool loop = false)
    {
        Hashtable args = iTween.Hash("x", offset.x, "y", offset.y, "z", offset.z, "delay", delay, "time", time, "space", Space.World);
        if (loop)
        {
            args.Add("looptype", iTween.LoopType.loop);
        }

        _attachAllEvents(go, args);
        iTween.PunchScale(go, args);
    }

    public static void PutOnPath(this GameObject go, Transform pathParent, float percent)
    {
        // Child transforms in sibling order are the path nodes; percent is the fraction of the
        // path, from 0 at the first child to 1 at the last.
        iTween.PutOnPath(go, pathParent.GetChildTransforms(), percent);
    }

    public static Vector3 PointOnPath(Transform pathParent, float percent)
    {
        return iTween.PointOnPath(pathParent.GetChildTransforms(), percent);
    }

    public static Transform[] GetChildTransforms(this Transform parent)
    {
        // An object without children gives an empty array.
        Transform[] paths = new Transform[parent.childCount];
        for (int i = 0; i < parent.childCount; i++)
        {
            paths[i] = parent.GetChild(i);
        }

        return paths;
    }

    public static void ValueTo(this GameObject go, Action<float> updateFunc, float from, float to, float time = 0.8f, float delay = 0f, bool pingpong = false, iTween.EaseType easetype = iTween.EaseType.easeInOutExpo)
    {
        // updateFunc goes in as onupdate, so a pending update event attached to go replaces it in
        // _attachAllEvents; from and to are the ends of the value passed to updateFunc.
        Hashtable args = iTween.Hash("time", time, "delay", delay, "from", from, "to", to, "easetype", easetype, "onupdate", updateFunc);
        if (pingpong)
        {
            args.Add("looptype", iTween.LoopType.pingPong);
        }

        _attachAllEvents(go, args);

        iTween.ValueTo(go, args);
    }
}
