/*
 * Runs an in-app payment through the Android activity and the game server. Init passes the string
 * "UnityCallBack" to the activity. OnPay keeps the item and the caller's callback, then asks the
 * server for an order with aibeiPayReady; the reply arrives in GetOrder, which keeps the parsed
 * order and hands its transid to the activity's OnPay. PayFinish sends that kept order back with
 * aibeiPayFinish, and PayCallBack either reports success or counts a failed check until
 * MaxGetPayFinish is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

 
/// 支付sdk调用类
public class AiBeiPay
{
    public static AiBeiPay Instance
    {
        get
        {
            // GenericSingleton builds one shared instance by reflection, so every caller sees the
            // same order and callback state.
            return GenericSingleton<AiBeiPay>.Instance;
        }
    }

    private AndroidJavaObject _curActivity = null;

    private AndroidJavaObject curActivity
    {
        get
        {
            // Looked up once and cached; Init skips this in the editor, where there is no Android
            // activity.
            if (_curActivity == null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return _curActivity;
        }
    }

    public void Init()
    {
        if (!Application.isEditor)
        {
            curActivity.Call("SetUnityCallBack", "UnityCallBack");
        }
    }

    private Action<bool, string> PayCallback;
    private int GetPayFinishNum = 0;
    private readonly int MaxGetPayFinish = 50;
    public void OnPay(string itemId, Action<bool, string> callback)
    {
        // A null callback keeps the earlier one, which is why GetOrder's retry through
        // OnPay(_itemId, null) still reports to the original caller.
        if (callback != null)
            PayCallback = callback;
        _itemId = itemId;
 
        Dictionary<string, string> para = new Dictionary<string, string>();
        para.Add("itemId", itemId);

        GameInvok.Instance.StartCoroutine(NetworkHelper.GSCommand(NET_CMD.aibeiPayReady.ToString(), para, GetOrder, true));
    }

    String _itemId = string.Empty;
    Dictionary<string, string> OrderInfo = new Dictionary<string, string>();

    private string transId = "transId";
    private string payUUID = "payUUID";
    void GetOrder(string info)
    {
        Debug.Log("GetOrder = " + info);
        // An empty reply, such as "{}", asks the server again at once, with no delay or retry
        // limit.
        if (info.Length < 3 || info.Equals("{}") || info.Equals("{ }"))
        {
            OnPay(_itemId, null);
            return;
        }
        // Replaces the whole order; PayFinish later sends this dictionary back as its parameters.
        OrderInfo = fastJSON.JSON.Instance.ToObject<Dictionary<string, string>>(info);

        // The transId field holds the key name, so a reply {"transId":"X"} becomes "transid=X".
        String s = "transid="+ OrderInfo[transId];
        curActivity.Call("OnPay", s);

        // A new order starts its failed-check count from zero.
        GetPayFinishNum = 0;
    }

    public void PayFinish()
    {
        GameInvok.Instance.StartCoroutine(NetworkHelper.GSCommand(NET_CMD.aibeiPayFinish.ToString(), OrderInfo, PayCallBack, false));
    }

    private void PayCallBack(string str)
    {
        Debug.Log("PayCallBack = " + str);

          PaySucces ps = fastJSON.JSON.Instance.ToObject(str, typeof(PaySucces)) as PaySucces;

            // Only a payResult of exactly "1" counts as paid.
            if (ps != null && ps.payResult.Equals("1"))
            {
                Game.GameData.entryResult.currentTime = ps.currentTime;
                Game.GameData.entryResult.expireTime = ps.expireTime;

                PayCallback(true, string.Empty);

                UnityCallBack.Instance.PayFinishReceive();

                GetPayFinishNum = 0;

            }
            else if (GetPayFinishNum>= MaxGetPayFinish)
            {
                // The counter reaches 50 after 50 failed replies, so the 51st ends polling without
                // calling PayCallback.
                UnityCallBack.Instance.PayFinishReceive();
                 GetPayFinishNum = 0;
                 Debug.Log("没有请求到支付结果");

            }
            else
            {
                // Only counts; no new request is sent here, so the next check needs another
                // PayFinish call.
                GetPayFinishNum++;
            }

    }

}
