/*
 * Shares an image with a text and a title through the share library's WeChat platform, and reports
 * a successful share back to GameInvok. Awake stores the instance in a static for global access.
 * Start keeps the object across scene loads and registers OnShareResultHandler on the sibling
 * share component, so Share depends on Start having run. Failures and cancels are only printed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Main script for WechatShare
/// </summary>

public class WechatShare : MonoBehaviour {

	// 实例化对象
	private static WechatShare instance;
	private cn.sharesdk.unity3d.ShareSDK ssdk;

	public static WechatShare Instance
	{
		get { return instance; }
	}


	void Awake()
	{
		// Each Awake overwrites the static, so Instance refers to the most recently awakened
		// object.
		instance = this;
	}


	//注册通道
	void Start () {
		DontDestroyOnLoad(this.gameObject);
		ssdk = this.gameObject.GetComponent<cn.sharesdk.unity3d.ShareSDK>();
		ssdk.shareHandler = OnShareResultHandler;
	}

	// Update is called once per frame
	void Update () {
	}

	public void Share()
	{
		cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent();
		content.SetText(Game.GameData.GetText(10401));
		// The image path comes from GameInvok, not from this class.
		content.SetImagePath(GameInvok.Instance.destination);
		content.SetTitle(Game.GameData.GetText(10399));
		content.SetShareType((int)cn.sharesdk.unity3d.ContentType.Image);
		ssdk.ShareContent(cn.sharesdk.unity3d.PlatformType.WeChat, content);
	}

	void OnShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
	{
		if (state == cn.sharesdk.unity3d.ResponseState.Success)
		{
			GameInvok.Instance.ShareFinish();
			print("share successfully - share result :");
			print(MiniJSON.jsonEncode(result));
		}
		else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
		{
			// The failure message reads the stack and msg entries from the result table.
			print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
		}
		else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
		{
			print("cancel !");
		}
	}
}
