/*
 * Root controller of the battle scene and a process-wide singleton. It holds the battle UI panels
 * and keeps global audio in step with the music setting. While recording is on, it adds a second
 * of play time for each elapsed second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game.Data;
using Game;

public class GameBaseController : MonoBehaviour
{
	public static GameBaseController Instance{
		get{ 
			if (instance == null){
				// Fallback when Instance is read before Awake has run: looks up the component on
				// BattleRoot/Battle.
				instance = GameObject.Find("BattleRoot/Battle").transform.GetComponent<GameBaseController>();
			}
			return instance;
		}
	}

	static GameBaseController instance;

    /// <summary>
    /// 小地图
    /// </summary>
    public BattleMiniMap P_BattleMiniMap;
    
    /// <summary>
    /// 武将头像
    /// </summary>
    public BattleHeroInfoPanel P_BattleHeroInfoPanel;
    
    /// <summary>
    /// 战斗指令
    /// </summary>
    public BattleCommandController P_BattleCommandController;

    /// <summary>
    /// 战斗信息
    /// </summary>
    public BattleMessageController P_BattleMessageController;

    /// <summary>
    /// 逃跑选择
    /// </summary>
    public FleeCitySelectController P_FleeCitySelectController;

	/// <summary>
	/// 是否开启游戏记录
	/// </summary>
	public bool RecordGamePlay;

	AudioSource MainAudio;

	float _timer;

    string _currentSceneName;

    /// <summary>
    /// Starts at true so Update can notice a difference from GameInstance.Music.
    /// </summary>
    private bool _musicOn = true;

    #region BattleAction
    /// <summary>
    /// 战斗结束
    /// </summary>
    public void ShowBattleFinish ()
    {
        if(P_BattleMiniMap != null)
            P_BattleMiniMap.gameObject.SetActive(false);
        if(P_BattleHeroInfoPanel != null)
            P_BattleHeroInfoPanel.gameObject.SetActive(false);
    }
    #endregion

    #region Unity Messages

    void Awake()
	{
        instance = this;
	    
		if (MainAudio == null)
			MainAudio = GetComponent<AudioSource> ();

        _currentSceneName = SceneManager.GetActiveScene().name;

        GameUI.ToggleGlobalAudio(GameInstance.Music);
	}

    void Update()
    {
        if(GameInstance.Music != _musicOn)
        {
            GameUI.ToggleGlobalAudio(GameInstance.Music);
            _musicOn = GameInstance.Music;
        }

		GamePlay gamePlay = GameData.GetGamePlay ();
		if (gamePlay != null && RecordGamePlay == true) {
			_timer += Time.deltaTime;
			// Leftover time is carried forward: 0.6 + 0.6 = 1.2 adds one second and leaves 0.2.
			if (_timer >= 1) {
				gamePlay.PlayTime++;
				_timer -= 1;
			}
		}

		// Debug toggle only works in the Windows editor: F1 flips DebugMode and plays a sound.
		if (Application.platform == RuntimePlatform.WindowsEditor
		    && Input.GetKeyDown (KeyCode.F1)) {
			GameInstance.DebugMode = !GameInstance.DebugMode;
			GameUI.PlaySound(gameObject,"Common/Ding");
		}
				
    }
	#endregion

	/// <summary>
	/// Pauses or resumes the scene's AudioSource without restarting it.
	/// </summary>
	public void ToggleAudio(bool play)
	{
		if (MainAudio != null)
		{
			if (play)
				MainAudio.UnPause ();
			else
				MainAudio.Pause ();
		}
	}
}
