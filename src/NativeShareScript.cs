/*
 * Shares an image through the Android send-intent chooser and calls back once the player returns
 * to the app. ShareBtnPress starts the ShareScreenshot coroutine unless one is already running.
 * The coroutine writes a bundled texture to a PNG under the persistent data path if no file is
 * there yet, builds an ACTION_SEND intent carrying that file and two localized strings, and
 * launches it. The isFocus flag, written by OnApplicationFocus, lets the coroutine wait until the
 * chooser is dismissed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Main script for Android NativeShare
/// </summary>
public class NativeShareScript : MonoBehaviour
{
	/// <summary>
	/// Stays true for the whole run of the share coroutine, so presses during a share are ignored.
	/// </summary>
	bool isProcessing;
	bool isFocus;

	public void ShareBtnPress(Action callback)
	{
		if (!isProcessing)
			StartCoroutine(ShareScreenshot(callback));
	}

	IEnumerator ShareScreenshot(Action callback)
	{
		isProcessing = true;

		string destination = Application.persistentDataPath + "/ShareImage.png";
		Debug.Log("destination = " + destination);
		// The PNG is written once and reused on later shares. If the resource texture is missing,
		// nothing is written and the intent still points at this path.
		if (!File.Exists(destination))
		{
			Texture2D t = Resources.Load("ShareImage") as Texture2D;
			if (t != null)
			{
				File.WriteAllBytes(destination, t.EncodeToPNG());
			}
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.3f);

		//################# SHARE TO INTENT #################
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

		intentObject.Call<AndroidJavaObject>("setType", "image/png");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), Game.GameData.GetText(10401));

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, Game.GameData.GetText(10399));
		// The chooser takes focus away, maybe a few frames later. Focus is counted as gone from
		// the launch, so only its return marks the share as done before the callback runs.
		isFocus = false;
		currentActivity.Call("startActivity", chooser);

		yield return new WaitUntil(() => isFocus);
		isProcessing = false;

		callback();
	}

	private void OnApplicationFocus(bool focus)
	{
		isFocus = focus;
	}

	public static string initAssetPath()
	{
		return "jar:file://" + Application.dataPath + "!/assets/";
	}
}
