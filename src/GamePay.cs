/*
 * Singleton front for AiBeiPay: PayInit initialises it once, guarded by isInit, and OnPay forwards
 * the item's id and result callback.
 */
using UnityEngine;
using System;
public class GamePay
{
    private bool isInit;

    #region 属性
    public static GamePay Instance
    {
        get
        {
            return GenericSingleton<GamePay>.Instance;
        }
    }
    #endregion

    public void PayInit()
    {
        if (isInit)
        {
            return;
        }
        AiBeiPay.Instance.Init();
        isInit = true;
    }

    public void OnPay(PayConfig payConfig, Action<bool, string> callback)
    {
        AiBeiPay.Instance.OnPay(payConfig.id, callback);
    }
}
