/*
 * Sends requests to the game server as coroutines and passes the response text to a callback.
 * GSCommand packs a command name, the player uid and the serialized parameters into a CommandData,
 * then returns HttpSendJson for it. HttpSendJson posts the object as JSON, shows a loading
 * indicator, and on a timeout or error starts a fresh copy of itself. GetHttp is a simpler GET
 * with the same five-second timeout and no retries.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Network helper.
/// 
/// 说明: 此模块为游戏与服务器通讯的核心，所有的服务器交互均在此模块进行。
/// 
/// 1. 目前服务器是正常的纯Json格式，即将作为Post的数据转化，使用GSCommand向服务器发送JSON串。
/// 2. 此模块使用C#原生的协同程序实现，外部直接可以用 StartCoroutine 进行调用
/// </summary>
public static class NetworkHelper
{

    public const string Normal_url = "http://game-server.example:2333/gs";
    public const string Error_url = "http://game-server.example:2333/es";
    /// <summary>
    /// Set when each attempt starts, retries included, so the logged time covers only the last
    /// attempt.
    /// </summary>
    public static float SendTime;
    /// <summary>
    /// Shared by every request: a timeout retries only while this is 0 and an error only while it
    /// is below 2, and only a success resets it, so retries of one request count against others in
    /// flight.
    /// </summary>
    public static int RetryNum = 0;

    /// <summary>
    /// Posts the JSON A JSON String to a WebServer.
    /// </summary>
    /// <returns>The JSON.</returns>
    /// <param name="url">URL.</param>
    /// <param name="obj">json param.</param>
    /// <param name="callback">Callback.</param>
    public static IEnumerator HttpSendJson(string url, System.Object obj, Action<string> callback = null, bool TimeOut = true)
    {
        SendTime = Time.time;
        string jsonString = JsonUtility.ToJson(obj);
        Dictionary<string, string> postHeader = new Dictionary<string, string>();
        postHeader.Add("Content-Type", "application/json");
        Debug.Log("Send:" + jsonString);
        if (TimeOut)
        {
            GameMenuManage.Instance.ShowLoading(true);
        }
        WWW download = new WWW(url, System.Text.Encoding.UTF8.GetBytes(jsonString), postHeader);

        float waittime = 0;
        float lasttime = Time.time;
        while (download!=null && !download.isDone)
        {        
            waittime += Time.time - lasttime;
            lasttime = Time.time;
            if (waittime>5)//5s Time Out
            {
                waittime = 0;
                // Only the first timeout hands off. The old download is dropped and a new
                // coroutine repeats the whole send, while this one ends through the null branch
                // below without calling back. Later timeouts just restart the five-second count
                // and keep waiting.
                if (RetryNum <1)
                {
                    RetryNum++;
                    Debug.Log("TimeOut");
                    download = null;
                    GameInvok.Instance.StartCoroutine(HttpSendJson(url, obj, callback, TimeOut));
                    yield return null;
                }
            }
                yield return new WaitForSeconds(.1f);
        }

        yield return download;
        if (download == null || !string.IsNullOrEmpty(download.error))
        {
            if (download != null)
            {
                Debug.Log("Error Sending Error to Server: " + download.error);
                Debug.Log("url = " + url + "   jsonString = " + jsonString);
                // After a timeout retry RetryNum is already 1, which leaves one error retry; each
                // retry reruns the send from the start.
                if (RetryNum < 2)//Send Fail ,retry it.
                {
                    RetryNum++;
                    GameInvok.Instance.StartCoroutine(HttpSendJson(url, obj, callback, TimeOut));
                    yield return null;
                }
                else
                {
                    // Hidden even when TimeOut is false. The tip's action resends with RetryNum
                    // still at 2, so one more failure goes straight back to this tip.
                    GameMenuManage.Instance.ShowLoading(false);
                    if (TimeOut)
                    {
                        GameMenuManage.Instance.SetNewTip(Game.GameData.GetText(10402), Game.GameData.GetText(10403),
                            () => { GameInvok.Instance.StartCoroutine(HttpSendJson(url, obj, callback, TimeOut)); }, null);
                    }
                }
            }

        }
        else
        {
            Debug.Log(download.text);
            Debug.Log("use time = " + (Time.time - SendTime));
            if (TimeOut)
            {
                GameMenuManage.Instance.ShowLoading(false);
            }
            if (callback != null)
            {
                callback(download.text);
            }
            RetryNum = 0;
        }
    }

    /// <summary>
    /// Builds the request without sending it: the returned enumerator runs only once it is passed
    /// to StartCoroutine. param carries data already serialized by fastJSON, so it travels as a
    /// JSON string inside the outer JSON; null data becomes the literal {}.
    /// </summary>
    public static IEnumerator GSCommand(string cmdstr, System.Object data, System.Action<string> callback = null, bool TimeOut = true)
    {
		if (string.IsNullOrEmpty(Game.GameData.playerUid))
		{
			Game.GameData.playerUid = PlayerPrefs.GetString ("playerUid");
		}
        CommandData commandData = new CommandData() { cmd = cmdstr, uid = Game.GameData.playerUid };

        if (data == null)
            commandData.param = "{}";
        else
            commandData.param = fastJSON.JSON.Instance.ToJSON(data);

        return HttpSendJson(Normal_url, commandData, callback, TimeOut);
    }

    /// <summary>
    /// Unlike HttpSendJson, there is no retry, no loading indicator and no use of RetryNum. An
    /// error also yields an empty string, so callers cannot tell a failure from an empty body.
    /// </summary>
    public static IEnumerator GetHttp(string url, System.Action<string> callback = null)
    {
        WWW download = new WWW(url);

        float waittime = 0;
        float lasttime = Time.time;
        while (download != null && !download.isDone)
        {
            waittime += Time.time - lasttime;
            lasttime = Time.time;
            if (waittime > 5)//5s Time Out
            {
                waittime = 0;
                // On timeout the callback gets an empty string, once: the request ends here.
                if (callback != null)
                    callback(string.Empty);
                download = null;
                yield break;
            }
            yield return new WaitForSeconds(.1f);
        }

        yield return download;
        
		if (download == null || !string.IsNullOrEmpty(download.error))
        {
            if(download != null){
                Debug.Log ("Error Sending Error to Server: " + download.error);
            }

			Debug.Log ("url = "+url);
            if (callback != null)
                callback(string.Empty);
        }
        else
        {
            Debug.Log(download.text);

            if (callback != null)
            {
                callback(download.text);
            }
        }
    }
}
