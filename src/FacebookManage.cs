/*
 * Makes one shared FacebookManage reachable through Instance, which defers to GenericSingleton.
 */
using UnityEngine;
using Facebook.Unity;


public class FacebookManage
{
    private bool IsInit;

    #region 属性
    public static FacebookManage Instance
    {
        get
        {
            return GenericSingleton<FacebookManage>.Instance;
        }
    }
    #endregion

    public void Init()
    {
    }
}
