/*
 * Runs a tabbed about/share menu in which the toggle at index i shows only the panel at the same
 * index in Panles. Two share buttons hand off to GameInvok and WechatShare, and one button opens a
 * fixed web address. BackButton and BackBG follow the menu's own active state through OnEnable and
 * OnDisable. Init runs in Awake and again on every enable, so the menu reopens on the first tab
 * each time, while the toggle listeners are attached only once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

public class AboutShareMenu : MonoBehaviour {

    public Toggle[] ToggleBtn;
    public GameObject[] Panles;
    public Button BackButton;

    public GameObject BackBG;

    public Button OpenBaiDu;

    public Image IconImage;

    public Button ShareButton;

    public Button WechatShareButton;

    /// <summary>
    /// Activating or deactivating the object also fires OnEnable or OnDisable, which set BackButton
    /// and BackBG to the same state again.
    /// </summary>
    public void Show(bool show)
    {
        gameObject.SetActive(show);
        BackButton.gameObject.SetActive(show);
        BackBG.SetActive(show);
    }

    void Awake () {
        Init();
    }

    void Init() {
        // Listeners are cleared before being added because Init runs on every enable; without
        // this, each reopen would stack another handler on the same button.
        BackButton.onClick.RemoveAllListeners();
        BackButton.onClick.AddListener(OnBackClick);

        ShareButton.onClick.RemoveAllListeners();
        ShareButton.onClick.AddListener(ShareClick);
        ShareButton.GetComponentInChildren<Text>().text = GameData.GetText(10408);

        WechatShareButton.onClick.RemoveAllListeners();
        WechatShareButton.onClick.AddListener(WechatShareClick);
        WechatShareButton.GetComponentInChildren<Text>().text = GameData.GetText(10407);

        // Once Start has registered listeners, changing isOn also fires the toggle handlers. The
        // direct SetToggleBtnSelect call is still needed for the first Awake, when no listener
        // exists yet.
        for (int i = 0; i < ToggleBtn.Length; i++) {
            ToggleBtn[i].isOn = i == 0;
            SetToggleBtnSelect(i,i==0);
        }

        SelectToggle(AboutMenuType.ABOUT);
        WechatShareButton.gameObject.SetActive(true);
    }

    void OnBackClick() {
        gameObject.SetActive(false);
    }

    void ShareClick() {
        GameInvok.Instance.ShareGame();
    }

    void WechatShareClick() {
        WechatShare.Instance.Share();
    }


    /// <summary>
    /// Relies on the integer value of each AboutMenuType matching a panel index; a value with no
    /// matching index hides every panel.
    /// </summary>
    private void SelectToggle(AboutMenuType aboutMenuType) {

        for (int i = 0; i < Panles.Length; i++) {
            Panles[i].gameObject.SetActive(i == (int)aboutMenuType);
        }
    }

    private void OnSelectAbout(bool select) {

        if (select) {
            SelectToggle(AboutMenuType.ABOUT);
        }

        // Runs on deselect as well, so the toggle that loses the selection gets its background
        // image back.
        SetToggleBtnSelect(0, select);
    }

    private void OnSelectMarker(bool select) {

        if (select) {
            SelectToggle(AboutMenuType.MARKER);
        }

        SetToggleBtnSelect(1, select);
    }

    private void OnSelectContact(bool select) {

        if (select) {
            SelectToggle(AboutMenuType.CONTACT);
        }

        SetToggleBtnSelect(2, select);
    }

    private void OnSelectShare(bool select) {

        if (select) {
            SelectToggle(AboutMenuType.SHARE);
        }

        SetToggleBtnSelect(3, select);
    }

    /// <summary>
    /// The selected tab is marked by hiding its child named exactly "Background"; a toggle without
    /// that child makes Find return null here.
    /// </summary>
    void SetToggleBtnSelect(int index, bool select) {
        ToggleBtn[index].transform.Find("Background").GetComponent<Image>().enabled = !select;
    }

	/// <summary>
	/// Expects at least four toggles, wired in order to About, Marker, Contact and Share.
	/// </summary>
	void Start () {
        ToggleBtn[0].onValueChanged.AddListener((bool value) => OnSelectAbout(value));
        ToggleBtn[1].onValueChanged.AddListener((bool value) => OnSelectMarker(value));
        ToggleBtn[2].onValueChanged.AddListener((bool value) => OnSelectContact(value));
        ToggleBtn[3].onValueChanged.AddListener((bool value) => OnSelectShare(value));

        OpenBaiDu.onClick.AddListener(OpenBaidu);
    }
    void Update () {
	
	}

    void OnEnable() {
        BackButton.gameObject.SetActive(true);
        BackBG.SetActive(true);
        Init();
    }

    /// <summary>
    /// Any route that disables the menu, including OnBackClick, also hides the back button and its
    /// backdrop here.
    /// </summary>
    void OnDisable() {
        BackButton.gameObject.SetActive(false);
        BackBG.SetActive(false);
    }

    void OpenBaidu()
    {
        Application.OpenURL("https://tieba.baidu.com/f?kw=%E9%9C%B8%E7%8E%8B%E7%BE%A4%E8%8B%B1%E4%BC%A0&fr=wwwt");
    }
}
