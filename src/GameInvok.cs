/*
 * Persistent component that keeps the session alive and handles sharing. Once StartHeartbeat is
 * set true, Update sends a keepOnline command every 60 seconds. Each reply resets the miss
 * counter, copies server times into GameData.entryResult, and opens the expired menu when pay is
 * on and time has run out. After two unanswered heartbeats the loop stops and a reconnect tip
 * appears. Sharing goes through a NativeShareScript added in Awake, and a finished share is
 * reported to the server only while shareTime is negative. Start also copies a bundled share image
 * to persistent storage.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Game;
using System.Text;

//与国际外侧接口
public class GameInvok : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this unconditionally, so the last object to wake wins; OnEnable only fills it
    /// when empty.
    /// </summary>
    private static GameInvok instance;

    /// <summary>
    /// Seconds between heartbeats, measured with Time.time.
    /// </summary>
    private readonly float HeartbeatSpped = 60f;
    private const string Content = "http://game-server.example:2333/gs";
    public static GameInvok Instance
    {
        get { return instance; }
    }

    void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
    private NativeShareScript shareScript;
    /// <summary>
    /// Heartbeats sent since the last reply.
    /// </summary>
    private float TimeOutNum;
    private float StartHeartbeatTime;
    private bool Heartbeat;
    /// <summary>
    /// Write-only. StartHeartbeatTime starts at 0, so with the flag set at 10 s the first send
    /// still waits until Time.time passes 60.
    /// </summary>
    public bool StartHeartbeat
    {
        set
        {
            this.Heartbeat = value;
        }
    }

    void Awake()
    {
        instance = this;
        shareScript = this.gameObject.AddComponent<NativeShareScript>();
    }

    private void SendHeartbeat()
    {
        // Falls back to the uid saved in PlayerPrefs under "playerUid".
        if (string.IsNullOrEmpty(GameData.playerUid))
        {
            GameData.playerUid = PlayerPrefs.GetString("playerUid");
        }

        CommandData data = new CommandData() { cmd = NET_CMD.keepOnline.ToString(), uid = GameData.playerUid, param = "{}" };
        // Raised before the request, so a reply that never arrives leaves it raised.
        TimeOutNum++;
        StartCoroutine(NetworkHelper.HttpSendJson(Content, data, HeartbeatResult));
    }

    void HeartbeatResult(string json)
    {
        // Any reply re-enables the loop, which is also how sending resumes after a reconnect.
        TimeOutNum = 0;
        this.Heartbeat = true;

        Heartbeat heartbeat = fastJSON.JSON.Instance.ToObject(json, typeof(Heartbeat)) as Heartbeat;
        //心跳包
        GameData.entryResult.currentTime = heartbeat.currentTime;
        GameData.entryResult.expireTime = heartbeat.expireTime;
        if (GameData.OpenPay)
        {
            // Unlike BuyMenu's title check, expireTime 0 with currentTime 100 counts as expired
            // here unless the account is forever.
            GameData.TimeExpire = (GameData.entryResult.currentTime > GameData.entryResult.expireTime && !GameData.IsForever);
            if (GameData.TimeExpire && Main.Instance != null)
            {
                GameMenuManage.Instance.ShowTimeExpire();
            }
        }
        else
        {
            // With pay disabled, time never expires.
            GameData.TimeExpire = false;
        }
    }

    void Start()
    {
        // Kept across scene loads so heartbeat and share state survive.
        DontDestroyOnLoad(this.gameObject);
        StartCoroutine(CreatShareImage());
    }

    void Update()
    {
        if (Heartbeat && Time.time - StartHeartbeatTime > HeartbeatSpped)
        {
            StartHeartbeatTime = Time.time;
            // Two sends without a reply stop the loop until a reply arrives.
            if (TimeOutNum >= 2)
            {
                this.Heartbeat = false;
                GameMenuManage.Instance.SetNewTip(Game.GameData.GetText(TextConfigID.GameInvok_Txt_LX), Game.GameData.GetText(TextConfigID.GameInvok_Txt_CL), ReconnectionBtn);
            }
            else
            {
                SendHeartbeat();
            }
        }

        // Escape, which is also the Android back key, asks to quit and calls Application.Quit on
        // confirm.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            GameMenuManage.Instance.SetNewTip(Game.GameData.GetText(TextConfigID.GameInvok_Txt_TCYX), Game.GameData.GetText(TextConfigID.GameInvok_Txt_SFTC)
                    , delegate ()
                     {
                         Application.Quit();
                     }
                    , Game.GameData.GetText(TextConfigID.GameInvok_Txt_QD));
        }
    }

    /// <summary>
    /// Sends one heartbeat without resetting the counter; only a reply restarts the loop.
    /// </summary>
    void ReconnectionBtn()
    {
        SendHeartbeat();
    }

    public void ShareGame()
    {
        shareScript.ShareBtnPress(ShareFinish);
    }

    public void ShareFinish()
    {
        // With shareTime zero or positive, the share completes without contacting the server.
        if (Game.GameData.entryResult.shareTime < 0)
        {
            StartCoroutine(NetworkHelper.GSCommand(NET_CMD.share.ToString(), null, (string json) =>
             {
                 ShareSucces shareSucces = fastJSON.JSON.Instance.ToObject(json, typeof(ShareSucces)) as ShareSucces;
                 // Forever accounts keep their expireTime.
                 if (!GameData.IsForever)
                 {
                     GameData.entryResult.expireTime = shareSucces.expireTime;
                 }
                 GameData.entryResult.currentTime = shareSucces.currentTime;
                 GameData.entryResult.shareTime = shareSucces.shareTime;
                 ShowShareFinish();
             }));
        }
    }

    public void ShowShareFinish()
    {
        GameMenuManage.Instance.SetNewTip(Game.GameData.GetText(TextConfigID.GameInvok_Txt_SFC), Game.GameData.GetText(TextConfigID.Mune_Txt_QWE), delegate ()
        {
            GameObject[] Obj = AlleriaUnity.GetCanvasList;
            for (int i = 0; i < Obj.Length; i++)
            {
                Title title = Obj[i].GetComponent<Title>();
                if (title != null)
                {
                    title.GameTimeCompare();
                }
            }
        }, null);
    }

    public void GetCountryID(Action<string> callback)
    {
        string url = "http://int.dpool.sina.com.cn/iplookup/iplookup.php?format=json";

        string country = string.Empty;

        StartCoroutine(NetworkHelper.GetHttp(url,
              delegate (string str)
              {
                  string info = str;
                  if (info.Length < 10)
                  {
                      callback("null");
                      return;
                  }
                  Dictionary<string, string> data = fastJSON.JSON.Instance.ToObject<Dictionary<string, string>>(info);
                  country = data["country"];
                  callback(StringToUnicode(country));
              }
        ));
    }

    public static string Unicode2String(string source)
    {
        return new Regex(@"\\u([0-9A-F]{4})", RegexOptions.IgnoreCase | RegexOptions.Compiled).Replace(source, x => string.Empty + Convert.ToChar(Convert.ToUInt16(x.Result("$1"), 16)));
    }

    public static string StringToUnicode(string s)
    {
        char[] charbuffers = s.ToCharArray();
        byte[] buffer;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < charbuffers.Length; i++)
        {
            buffer = System.Text.Encoding.Unicode.GetBytes(charbuffers[i].ToString());
            sb.Append(String.Format("\\u{0:X2}{1:X2}", buffer[1], buffer[0]));
        }
        return sb.ToString();
    }

    public string destination = string.Empty;

    /// <summary>
    /// Writes the image only if the file is absent and the resource loads, then yields once.
    /// </summary>
    IEnumerator CreatShareImage()
    {
        destination = Application.persistentDataPath + "/ShareImage.png";
        Debug.Log("destination = " + destination);

        if (!System.IO.File.Exists(destination))
        {
            Texture2D texture = Resources.Load("ShareImage") as Texture2D;
            if (texture != null)
                System.IO.File.WriteAllBytes(destination, texture.EncodeToPNG());
        }

        yield return null;
    }

    /// <summary>
    /// Applies a share reply the same way as the callback inside ShareFinish.
    /// </summary>
    void ShareSuccessResult(string json)
    {
        ShareSucces shareSucces = fastJSON.JSON.Instance.ToObject(json, typeof(ShareSucces)) as ShareSucces;
        if (!GameData.IsForever)
        {
            GameData.entryResult.expireTime = shareSucces.expireTime;
        }
        GameData.entryResult.currentTime = shareSucces.currentTime;
        GameData.entryResult.shareTime = shareSucces.shareTime;
        ShowShareFinish();
    }
}
