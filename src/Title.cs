/*
 * Drives the title screen. It makes sure the global helper objects exist, loads settings, then
 * asks for the country code and sends a one-time login report. The report's result sets the pay
 * mode, player id, group text, update prompt and title art. The report is skipped when
 * GameInstance.FirstEntry is already set, and with no network a confirm box retries it on either
 * answer. GameTimeCompare gates NewGame and LoadGame, and the three difficulty toggles write the
 * shared static GameDifficultyCaChe.
 */
using Game;
using Game.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main script for Title.prefab
/// </summary>
public class Title : MonoBehaviour
{
    public GameObject BtnsPanel;
    public GameObject LoadingImage;
    public Text txtQQ;

    public Toggle EasyToggle;
    public Toggle NormalToggle;
    public Toggle DifficultyToggle;
    /// <summary>
    /// Static, so the chosen difficulty outlives this screen. It changes only when a toggle is
    /// switched on, never when one is switched off.
    /// </summary>
    public static GameDifficulty GameDifficultyCaChe = GameDifficulty.NORMAL;
    public AboutShareMenu P_AboutShareMenu;
    public Button AboutButton;
    public Button BuyBtn;

    public Image TitleIcon;
    public Image TitleImage;

    public Text ExpireTimeText;
    public Text UIDText;

    string _installUrl;
    string _country = string.Empty;

    public void Awake()
    {
        // Creates each global helper only when it is missing, so coming back to this screen
        // doesn't duplicate them.
        if (GameInvok.Instance == null)
        {
            new GameObject("Gobal").AddComponent<GameInvok>();
        }

        if (UnityCallBack.Instance == null)
        {
            new GameObject("UnityCallBack").AddComponent<UnityCallBack>();
        }

        if (Application.isMobilePlatform)
        {
            // On mobile, saves go under the persistent data path; elsewhere the existing
            // GameData.SAVE_PATH is kept.
            GameData.SAVE_PATH = Application.persistentDataPath;
        }

        GameInstance.LoadSetting();

        // The entry report is sent only from this callback, after the country code is known.
        GameInvok.Instance.GetCountryID((str) =>
        {
            _country = str;
            Debug.Log("_country = " + str);
            _sendEntryReport();
        });

        if (GameData.entryResult != null) UIDText.text = "ID:" + GameData.entryResult.uid;
        AboutButton.onClick.AddListener(ShowAboutMenu);

        // The buy button and the expiry line start hidden. GameTimeCompare shows them once a login
        // result says pay is open and time is limited.
        BuyBtn.gameObject.SetActive(false);

        ExpireTimeText.transform.parent.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        P_AboutShareMenu.Show(false);
        GameData.InitGame();
        GameUI.InitGameUI();
        transform.Find("palBack/Version").GetComponent<Text>().text = string.Format("Ver: {0}", Application.version);

        if (GameInstance.QQGroup != null)
        {
            txtQQ.text = GameInstance.QQGroup;
        }
        EasyToggle.onValueChanged.AddListener(SelectEasyToggle);
        NormalToggle.onValueChanged.AddListener(SelectNormalToggle);
        DifficultyToggle.onValueChanged.AddListener(SelectDifficultyToggle);

        BuyBtn.onClick.RemoveAllListeners();
        BuyBtn.onClick.AddListener(OpenBuyMenu);


        SetAboutAnimation();
        ShowIOSImage();
        GameTimeCompare();
    }

    void SelectEasyToggle(bool select)
    {
        if (select)
            GameDifficultyCaChe = GameDifficulty.EASY;
    }
    void SelectNormalToggle(bool select)
    {
        if (select)
            GameDifficultyCaChe = GameDifficulty.NORMAL;
    }
    void SelectDifficultyToggle(bool select)
    {
        if (select)
            GameDifficultyCaChe = GameDifficulty.DIFFICULTY;
    }
    public void ExitGame()
    {
        Application.Quit();
    }

    public void NewGame()
    {
        if (!GameTimeCompare())
        {
            return;
        }
        ScenarioSelectController controller = transform.Find("palScenario").GetComponent<ScenarioSelectController>();
        controller.Show();
    }

    public void LoadGame()
    {
        if (!GameTimeCompare())
        {
            return;
        }
        GameUI.ShowGameLoad();
    }

    public void StartScenario(GameScenario scenario)
    {
        GameData.StartGamePlay(scenario);
        GameUI.FadeOut("Select");
    }

    public void ShowSetting()
    {
        GameUI.ShowSetting();
    }

    void _sendEntryReport()
    {
        // The loading image replaces the buttons only while a report is pending. Once FirstEntry
        // is set, the buttons show at once.
        showLoading(!GameInstance.FirstEntry);
        if (!GameInstance.FirstEntry)
        {

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Both confirm and cancel retry the report, so the screen keeps loading until a
                // connection is found.
                GameUI.ShowConfirmBox(string.Format(GameData.GetText(10348)), _sendEntryReport, _sendEntryReport, null, false);
                return;
            }

            GameEntryParam param = new GameEntryParam();
            param.country = _country;
            param.deviceId = SystemInfo.deviceUniqueIdentifier;
            param.pf = "taptap";
            param.lang = Application.systemLanguage.ToString();
            param.appVersion = Application.version;
            StartCoroutine(NetworkHelper.GSCommand(NET_CMD.userLogin.ToString(), param, _receiveEntryResult, true));
            // Set before the reply arrives, so later calls skip the report without waiting for it.
            GameInstance.FirstEntry = true;
        }
    }

    private void showLoading(bool isLoading)
    {
        LoadingImage.SetActive(isLoading);
        BtnsPanel.SetActive(!isLoading);
    }

    void _receiveEntryResult(string result)
    {
        // Only the first reply that parses is used; while a result is stored, later replies are
        // ignored.
        if (GameData.entryResult == null)
        {
            GameData.entryResult = fastJSON.JSON.Instance.ToObject(result, typeof(GameEntryResult)) as GameEntryResult;
            if (GameData.entryResult == null)
            {
                return;
            }
            // Pay types other than CLOCK and OPEN leave GameData.OpenPay unchanged.
            switch ((GoogleOpenPayType)GameData.entryResult.googleOpenPay)
            {
                case GoogleOpenPayType.CLOCK:
                    GameData.OpenPay = false;
                    break;
                case GoogleOpenPayType.OPEN:
                    GameData.OpenPay = true;
                    break;
            }
            UIDText.text = "ID:" + GameData.entryResult.uid;
            GameTimeCompare();
            ShowIOSImage();
            GameInvok.Instance.StartHeartbeat = true;
            if (GameData.entryResult.uid != null)
            {
                PlayerPrefs.SetString("playerUid", GameData.entryResult.uid);
                GameData.playerUid = GameData.entryResult.uid;
            }
            if (GameData.entryResult.qqGroup != null)
            {
                GameInstance.QQGroup = GameData.entryResult.qqGroup;
                txtQQ.text = GameData.entryResult.qqGroup;
            }
            UpdateType updateType = (UpdateType)GameData.entryResult.updateType;
            // Any update type other than NO shows a prompt whose confirm opens updateUrl; a forced
            // update then exits.
            if (updateType != UpdateType.NO)
            {
                Action forceCallback = null;
                if (updateType == UpdateType.FORCE)
                    forceCallback = ExitGame;
                _installUrl = GameData.entryResult.updateUrl;
                // Adding the two delegates makes one confirm action. For a forced update it runs
                // _showInstallPage and then ExitGame; otherwise forceCallback is null and only the
                // page opens.
                GameUI.ShowConfirmBox(string.Format(GameData.GetText(10349)), (Action)_showInstallPage + forceCallback, null, null, true);
            }

            // A forced update leaves the loading image up, so the buttons stay hidden behind the
            // prompt.
            if (updateType != UpdateType.FORCE)
                showLoading(false);
            GamePay.Instance.PayInit();
            // The picture field decides whether the cartoon menu opens, while ShowIOSImage reads
            // the loginkv field with the same enum.
            switch ((LoginImageType)GameData.entryResult.picture)
            {
                case LoginImageType.NORMAL:
                    break;
                case LoginImageType.IOS_CHECK:
                    GameMenuManage.Instance.ShowCartoonMenu();
                    break;
            }
        }
    }

    void ShowIOSImage()
    {
        if (GameData.entryResult == null) return;
        switch ((LoginImageType)GameData.entryResult.loginkv)
        {
            case LoginImageType.NORMAL:
                break;
            case LoginImageType.IOS_CHECK:
                TitleIcon.sprite = AlleriaUnity.Load<Sprite>("Title/sgz");
                TitleImage.sprite = AlleriaUnity.Load<Sprite>("Title/tu");
                break;
        }
        // Whatever the type, the title icon and image become visible once a login result exists.
        ShowTitleImage();
    }

    void ShowTitleImage()
    {
        TitleIcon.enabled = true;
        TitleImage.gameObject.SetActive(true);
    }

    void _showInstallPage()
    {
        Application.OpenURL(_installUrl);
    }

    void ShowAboutMenu()
    {
        P_AboutShareMenu.Show(true);
    }

    void SetAboutAnimation()
    {
        // Moves the About button 10 units up and back, 0.3 seconds each way, in an endless
        // ping-pong loop.
        iTween.MoveBy(AboutButton.gameObject, iTween.Hash("y", 10f, "easeType", iTween.EaseType.easeInCubic, "loopType", iTween.LoopType.pingPong, "time", 0.3f));
    }

    /// <summary>
    /// 对比时间，判断是否可以玩游戏
    /// </summary>
    public bool GameTimeCompare()
    {
        // Play is never blocked when pay is closed or before any login result is stored.
        if (!GameData.OpenPay)
        {
            return true;
        }
        if (GameData.entryResult == null)
        {
            return true;
        }
        if (!GameData.IsForever)
        {
            BuyBtn.gameObject.SetActive(true);
            ExpireTimeText.transform.parent.gameObject.SetActive(true);
            ExpireTimeText.text = AlleriaUnity.GetDataTime(GameData.entryResult.expireTime);
        }
        else
        {
            BuyBtn.gameObject.SetActive(false);
            ExpireTimeText.transform.parent.gameObject.SetActive(false);
        }
        // Play is expired only when the server's current time passes expireTime and the account
        // isn't forever. For example, currentTime 2000 with expireTime 1500 blocks play unless
        // IsForever is set.
        GameData.TimeExpire = GameData.entryResult.currentTime > GameData.entryResult.expireTime && !GameData.IsForever;
        if (GameData.TimeExpire)
        {
            // The tip's confirm action opens the buy menu, the same handler the buy button uses.
            GameMenuManage.Instance.SetNewTip(GameData.GetText(10385),
                               GameData.GetText(10386),
                               OpenBuyMenu, null);
            return false;
        }
        return true;
    }

    void OpenBuyMenu()
    {
        GameMenuManage.Instance.ShowBuyMenu();
    }

    /// <summary>
    /// Marked serializable so Unity serializers such as JsonUtility can read and write its public
    /// string fields.
    /// </summary>
    [System.Serializable]
    public class UnityRecordDetail
    {
        public string ProductName;
        public string Platform;
        public string ReportTime;
        public string Version;
        public string DeviceIdentity;
        public string Title;
        public string ContentBase64;
    }
}
