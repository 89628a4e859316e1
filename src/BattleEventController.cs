/*
 * Shows a battle event panel: it picks an image and a sound by the event's number and shows the
 * message. It pauses the battle music while the sound plays, then hides itself, resumes the music
 * and runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Game.Logic;
using Game.Data;
using System;

public class BattleEventController : MonoBehaviour {
  public Vector2 DisplayPosition;

  #region Unity

  private Action _callback;
  private ResultFrame _resultFrame;

  /// <summary>
  /// Finds the ResultFrame on this object on first use, adding one if it is absent, and caches it.
  /// </summary>
  private ResultFrame GetResultFrame
  {
    get { 
      if (_resultFrame == null) {
        _resultFrame = gameObject.GetComponent<ResultFrame> ();
        if (_resultFrame == null) {
          _resultFrame = gameObject.AddComponent<ResultFrame> ();
        }
      }
      return _resultFrame;
    }
  }
  
  private void Awake() {
    gameObject.SetActive(false);
    transform.localPosition = DisplayPosition;
  }

  #endregion Unity

  #region 一般函式

  internal void Show(BattleEvent eve, string message, Action callback) {
    _callback = callback;
    transform.localScale = Vector3.one;
	// Only NORMAL animates the panel in; IOS_CHECK shows it without scaling.
	switch ((LoginImageType)GameData.entryResult.loginkv) {
	case LoginImageType.NORMAL:
		    GameUI.ScaleIn(gameObject);
		break;
	case LoginImageType.IOS_CHECK:
		break;
	}
    GetResultFrame.SetFrame ("Battle/Event/image" + (int)eve,string.Empty);
    transform.Find("txtEvent").GetComponent<Text>().text = message;
    AudioClip clip = AlleriaUnity.Load<AudioClip>("Battle/Event/sound" + (int)eve);
    BattleInstance.PlayMusic(false);
    transform.GetComponent<AudioSource>().PlayOneShot(clip);
	switch ((LoginImageType)GameData.entryResult.loginkv) {
	case LoginImageType.NORMAL:
		// The panel closes after the sound's length under NORMAL and after a fixed 1.5 seconds
		// under IOS_CHECK.
		Invoke("_endShowResult", clip.length);
		break;
	case LoginImageType.IOS_CHECK:
		Invoke("_endShowResult", 1.5f);		
		break;
	}
  }

  private void _endShowResult() {
    GameUI.ScaleOut(gameObject, true);
    BattleInstance.PlayMusic(true);
    _callback();
  }

  #endregion 一般函式
}
