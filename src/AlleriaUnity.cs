/*
 * Static helpers over the Unity engine: resource loading with an optional name-keyed cache, prefab
 * instantiation that can parent and place the copy, delayed actions run as coroutines, and
 * extensions for transforms, game objects, UI text and millisecond epoch times. LoadAll and
 * LoadText share _objectCache, keyed by resource name. The Instantiate overloads chain: the
 * positioned one calls the parented one, which calls the name-only one.
 */
#region using

using UnityEngine;
using Object = UnityEngine.Object;
using System;
using System.Collections;
using System.Collections.Generic;
using EventTriggerType = UnityEngine.EventSystems.EventTriggerType;
using Entry = UnityEngine.EventSystems.EventTrigger.Entry;

#endregion

public static partial class AlleriaUnity
{
    #region Field
    private static Dictionary<String, object> _objectCache;
    #endregion

    #region Constructor
    static AlleriaUnity()
    {
        _objectCache = new Dictionary<string, object>();
    }
    #endregion

    #region Instantiation


    /// <summary>
    /// Tries each name through Load in order and stops at the first non-null result; with no names,
    /// or when every load fails, the result is null.
    /// </summary>
    public static T LoadAny<T>(params string[] names) where T : Object
    {
        T result = null;
        foreach (var name in names)
        {
            result = Load<T>(name);
            if (result != null)
            {
                break;
            }
        }
        return result;
    }
    public static T[] LoadAll<T>(String name, Boolean needCache = true) where T : Object
    {
        // The cache is checked whatever needCache says, so a name cached earlier is returned
        // without reloading even when this call passes false.
        if (_objectCache.ContainsKey(name))
        {
            return (T[]) _objectCache[name];
        }

        var result = Resources.LoadAll<T>(name);

        if (needCache)
        {
            _objectCache.Add(name, result);
        }

        return result;
    }
    public static string LoadText(String name, Boolean needCache = false)
    {
        if (_objectCache.ContainsKey(name))
        {
            return (string)_objectCache[name];
        }
        TextAsset data = Resources.Load(name, typeof(TextAsset)) as TextAsset;
        string result = data.text;
        if (needCache)
        {
            _objectCache.Add(name, result);
        }

        return result;
    }

   
    public static T Instantiate<T>(string name) where T : Object
    {
        var original = Load<T>(name);

        if (original == null)
        {
            return null;
        }

        return Object.Instantiate<T>(original);
    }
   
    public static T Instantiate<T>(String name, Transform parent) where T : Object
    {
        var obj = Instantiate<T>(name);

        // Only GameObject results are parented; for other asset types parent is ignored. SetParent
        // with false keeps local values, and the local position is then reset to the parent's
        // origin.
        if (obj != null && obj is GameObject && parent != null)
        {
            var trans = (obj as GameObject).transform;
            trans.SetParent(parent, false);
            trans.localPosition = Vector3.zero;
        }

        // Runs after each call of this overload, even when the load returned null.
        ChangeIamge.Instance.ChangeCanvasImage();
        return obj;
    }

    public static T Instantiate<T>(String name, Transform parent, Vector3 position, Boolean isLocal = false) where T : Object
    {
        // The parented overload first puts the object at the parent's origin; isLocal then chooses
        // whether position is relative to the parent or in world space.
        var obj = Instantiate<T>(name, parent);

        if (obj != null && obj is GameObject)
        {
            var trans = (obj as GameObject).transform;

            if (isLocal)
            {
                trans.localPosition = position;
            }
            else
            {
                trans.position = position;
            }
        }

        return obj;
    }
    #endregion

    #region Coroutine

    /// <summary>
    /// Runs action after time seconds on the behaviour's coroutine runner; the returned Coroutine
    /// can be passed to StopCoroutine to cancel it before it fires. WaitForSeconds counts scaled
    /// time.
    /// </summary>
    public static Coroutine Invoke(this MonoBehaviour monoBehaviour, Action action, float time)
    {
        return monoBehaviour.StartCoroutine(InvokeImpl(action, time));
    }

    private static IEnumerator InvokeImpl(Action action, float time)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    #endregion

    #region Transform

    /// <summary>
    /// Swaps world position and rotation but local scale, holding transform1's values first so they
    /// survive being overwritten.
    /// </summary>
    public static void Exchange(this Transform transform1, Transform transform2)
    {
        var position = transform1.position;
        var rotation = transform1.rotation;
        var scale = transform1.localScale;

        transform1.position = transform2.position;
        transform1.rotation = transform2.rotation;
        transform1.localScale = transform2.localScale;

        transform2.position = position;
        transform2.rotation = rotation;
        transform2.localScale = scale;
    }

    //删除所有子节点

    public static void ClearChildren(this Transform transform)
    {
        // Destroys the GameObject of every direct child; a null transform does nothing. Unity
        // defers destruction until after the current update, so the loop still enumerates all
        // children.
        if (transform != null)
        {
            foreach (Transform item in transform)
            {
                if (item != null)
                {
                    Object.DestroyObject(item.gameObject);
                }
            }
        }
    }

    #endregion

    #region GameObject

    public static void ToggleActive(this GameObject obj)
    {
        obj.SetActive(!obj.activeSelf);
    }
   
    public static void SetActiveWithChildren(this GameObject gameObject, bool active)
    {
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            gameObject.transform.GetChild(i).gameObject.SetActive(active);
        }

        gameObject.SetActive(active);
    }
   
    public static void AddEventTrigger(this GameObject gameObject, UnityEngine.Events.UnityAction action, EventTriggerType triggerType)
    {
        // Reuses an existing EventTrigger and appends a new entry on each call, so adding the same
        // action twice makes it fire twice.
        var eventTrigger = gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>();

        if (eventTrigger == null)
        {
            eventTrigger = gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        }

        var trigger = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
        trigger.AddListener((eventData) => action());

        var entry = new Entry {callback = trigger, eventID = triggerType};
        eventTrigger.triggers.Add(entry);
    }
    public static GameObject InstantiateObj(GameObject obj, GameObject parent)
    {
        GameObject item = UnityEngine.Object.Instantiate(obj);
       
        // Assigning parent keeps the world position, so local position, scale and rotation are
        // reset to put the copy at the parent's origin with unit scale and no rotation.
        item.transform.parent = parent.transform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
		item.transform.localRotation = Quaternion.Euler(Vector3.zero);
        ChangeIamge.Instance.ChangeCanvasImage();
        return item;
    }
    #endregion

    #region unity


    public static void SetTextNewLine(this UnityEngine.UI.Text _text)
    {
        _text.text = _text.text.Replace("\\n", "\n");
    }
    //unity时间戳转换成可读的时间
    public static string GetDataTime(long unixTime)
    {
        // unixTime is in milliseconds since 1970-01-01, and the epoch is converted to the current
        // time zone, so the result is local time; 86,400,000 gives the local epoch plus one day.
        DateTime dtDateTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        dtDateTime = dtDateTime.AddMilliseconds(unixTime);
        return dtDateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }
    public static string GetAddDayTime(int day, long unixTime)
    {
        DateTime dtEpoch = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        DateTime dtAddTime = dtEpoch.AddMilliseconds(unixTime).AddDays(day);
        return dtAddTime.ToString("yyyy/MM/dd HH:mm:ss");
    }
    //可读时间 转unity时间戳
    public static long GetUnixTime(DateTime dateTime)
    {
        // Inverse of GetDataTime over the same local epoch; the long cast drops fractional
        // milliseconds.
        DateTime dtEpoch = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (long)(dateTime - dtEpoch).TotalMilliseconds;
    }


    //找到当前界面木的canvas
    public static GameObject GetCanvas
    {
        get
        {
            return GameObject.FindGameObjectWithTag("Canvas");
        }
    }
    public static GameObject[] GetCanvasList
    {
        get
        {
            return GameObject.FindGameObjectsWithTag("Canvas");
        }
    }
    #endregion
}
