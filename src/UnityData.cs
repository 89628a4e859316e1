/*
 * Field-only classes for server messages, filled by fastJSON where they are parsed, such as
 * Heartbeat and ShareSucces. Times are longs compared directly, as in currentTime > expireTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game;

//ios检测入口
public class UnityEntryDetail
{
    public string ProductName;
    public string Platform;
    public string EntryTime;
    public string Version;
    public string DeviceIdentity;
    public string DeviceModel;
    public string DeviceType;
    public string DeviceName;
    public string OperationSystem;
}

//ios检测入口返回结果
public class UnityEntryResult
{
    public string Version;
    public string Url;
}

public class GameEntryParam
{
    public string country;
    public string deviceId;
    public string pf;
    public string lang;
    public string appVersion;
}

//入口连接结果
public class GameEntryResult
{
    public string uid;
    public int updateType;//= 0// 当前版本无需更新 = 1// 有更新版本。 = 2// 强制更新版本，不更新无法游戏。
    public string updateUrl;
    public string qqGroup;
    public string tieba;
    public int loginkv;
    public int googleOpenPay;
    public int picture;
    /// <summary>
    /// BuyMenu treats zero or less as not expired.
    /// </summary>
    public long expireTime;
    public long currentTime;
    /// <summary>
    /// A positive value hides share options; a negative value keeps sharing offered and reported.
    /// </summary>
    public long shareTime;
    /// <summary>
    /// Starts empty, so BuyMenu's loop sees no items rather than null when the list is not filled.
    /// </summary>
    public List<PayConfig> payConfig = new List<PayConfig>();
}

//购买信息
public class PayConfig
{
    /// <summary>
    /// Passed to AiBeiPay.OnPay.
    /// </summary>
    public string id;
    public string dollar;
    public string waresId;
    /// <summary>
    /// Positive values add days. ShopItem shows negatives as forever, while BuyMenu's confirm also
    /// treats zero as forever.
    /// </summary>
    public int day;
    /// <summary>
    /// Compared against PayItemType.pay or PayItemType.share as strings.
    /// </summary>
    public string type;
    public string pf;
}

//心跳包
public class Heartbeat
{
    public long currentTime;//当前时间
    public long expireTime;//过期时间
}

//发送命令
public class CommandData
{
    public string cmd;
    public string uid;
    public string param;
}

//购买完成
public class PayFinish
{
    public string productID;
    public long purchaseDate;
    public string transactionID;
    public string purchaseState;
    public string purchaseToken;
    public string receipt;
}

/// <summary>
/// Generic reply envelope: a command name plus a typed payload.
/// </summary>
public class CommandResult<T>
{
    public string cmd;
    public T param;
}

//购买成功
public class PaySucces
{
    public long currentTime;
    public long expireTime;
    public string payResult;
}

//分享成功
public class ShareSucces
{
    public long currentTime;//当前时间
    public long expireTime;//过期时间
    public long shareTime;
}

public class GameInfo
{
    private float expireTime;
    private float OutTime;//计数器timeout断线计数器

    #region 属性
    public static GameInfo Instance
    {
        get
        {
            return GenericSingleton<GameInfo>.Instance;
        }
    }
    #endregion

    public void SetTimeData()
    {

    }
}
