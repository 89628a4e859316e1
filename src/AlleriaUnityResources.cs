#region using

using UnityEngine;
using Object = UnityEngine.Object;
using System;

#endregion

public static partial class AlleriaUnity
{
    #region Load

    /// <summary>
    /// Loads one asset from Resources; null when nothing of that type is at the path.
    /// </summary>
    public static T Load<T>(String name) where T : Object
    {
        return Resources.Load<T>(name);
    }

    public static GameObject Instantiate(String name, Transform parent)
    {
        return Instantiate<GameObject>(name, parent);
    }

    public static GameObject Instantiate(String name, Transform parent, Vector3 position, Boolean isLocal = false)
    {
        return Instantiate<GameObject>(name, parent, position, isLocal);
    }

    #endregion
}
