/*
 * Builds the time-purchase panel from GameData.entryResult. On Start it wires the back, buy and
 * background buttons, shows the expiry title and time, and fills one ShopItem per pay option. The
 * prefab item is reused for the first option and cloned under the same parent for the rest.
 * Clicking a paid item stores its payConfig index and opens the confirm panel. The buy button then
 * hands that index to GamePay, and ShowPayFinish reports the result and asks each Title canvas to
 * recheck game time. BuyItemIndex is the state carried from the item click to the confirm.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

//购买界面
public class BuyMenu : MonoBehaviour
{
    public Text MenuTitleText;
    public Text TimeTitleText;
    public ShopItem P_ShopItem;
    public Button BackBtn;

    public GameObject BuyConfirmMenu;
    public Text BuyConfirmTitle;
    public Text BuyConfirmTime;
    public Button BuyBtn;

    /// <summary>
    /// Button on the confirm panel's own root, fetched in Init, so a click on the panel background
    /// closes the dialog.
    /// </summary>
    private Button BuyConfirmMenuBgBtn;
    /// <summary>
    /// payConfig index of the last clicked paid item, read back from that item's GameObject name.
    /// </summary>
    private int BuyItemIndex;
    
	void Start ()
    {
        Init();
    }

    private void Init()
    {
        BuyConfirmMenu.SetActive(false);
        BackBtn.onClick.RemoveAllListeners();
        BackBtn.onClick.AddListener(OnClickBackBtn);
        // The back button exists only when the active scene is named "Title"; in other scenes the
        // panel cannot be closed this way.
        BackBtn.gameObject.SetActive(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Title"));

        BuyBtn.onClick.RemoveAllListeners();
        BuyBtn.onClick.AddListener(SendBuyItem);

        // The confirm panel root must carry a Button, or the listener calls below have nothing to
        // attach to.
        BuyConfirmMenuBgBtn = BuyConfirmMenu.GetComponent<Button>();
        BuyConfirmMenuBgBtn.onClick.RemoveAllListeners();
        BuyConfirmMenuBgBtn.onClick.AddListener(HideBuyConfirm);

        // The button sits in the confirm panel hidden above.
        BuyBtn.GetComponentInChildren<Text>(true).text = GameData.GetText(TextConfigID.Mune_GoBuy);

        // Counts as expired only when expireTime is positive and already passed; an expireTime of
        // 0 or less keeps the plain title.
        if (GameData.entryResult.currentTime > GameData.entryResult.expireTime && GameData.entryResult.expireTime > 0)
        {
            MenuTitleText.text = GameData.GetText(TextConfigID.Mune_AlreadyExpireTitle) + GameData.GetText(TextConfigID.Mune_Txt_AlreadyExpire);
        }
        else
        {
            MenuTitleText.text = GameData.GetText(TextConfigID.Mune_AlreadyExpireTitle);//"剩余使用时间";
        }

        if (GameData.IsForever)
        {
            TimeTitleText.text = string.Empty;
        }
        else
        {
            TimeTitleText.text = AlleriaUnity.GetDataTime(GameData.entryResult.expireTime);
        }

        // ShowNum counts shown items, not loop steps, so the first shown option always takes
        // P_ShopItem. For example, if payConfig[0] is a share option and shareTime is 5, it is
        // skipped and payConfig[1] fills the prefab.
        int ShowNum = 0;
        for (int i = 0; i < GameData.entryResult.payConfig.Count; i++)
        {
            // Share options disappear once shareTime is positive.
            if(GameData.entryResult.payConfig[i].type.Equals(PayItemType.share.ToString()) && GameData.entryResult.shareTime > 0)
            {
                continue;
            }

            ShopItem item = ShowNum == 0?P_ShopItem : AlleriaUnity.InstantiateObj(P_ShopItem.gameObject,P_ShopItem.transform.parent.gameObject).GetComponent<ShopItem>();
            if (GameData.entryResult.payConfig[i].type.Equals(PayItemType.pay.ToString()))
            {
                item.SetItem(GameData.entryResult.payConfig[i], BuyBtnClick);
            }
            else
            {
                item.SetItem(GameData.entryResult.payConfig[i], ShareBtnClick);
            }
            // The name holds the payConfig index i, not ShowNum, so skipped entries don't shift
            // indices; in the example above the first item is named "1".
            item.name = i.ToString();
            ShowNum++;
        }
    }

    private void BuyBtnClick(GameObject obj)
    {
        BuyItemIndex = int.Parse(obj.name);
        SetBuyConfirmMenu(BuyItemIndex);
    }

    private void ShareBtnClick(GameObject obj)
    {
        GameInvok.Instance.ShareGame();
    }

    /// <summary>
    /// For a positive day count the new expiry adds those days to the later of currentTime and
    /// expireTime, so an expired account counts from now. Zero or negative days show the forever
    /// message.
    /// </summary>
    private void SetBuyConfirmMenu(int index)
    {
        BuyConfirmMenu.SetActive(true);
        if (GameData.entryResult.payConfig[index].day > 0)
        {
            BuyConfirmTitle.text = string.Format(GameData.GetText(TextConfigID.Mune_Txt_Sb), GameData.entryResult.payConfig[index].day);
            BuyConfirmTime.text = GameData.GetText(TextConfigID.Mune_AlreadyExpireTitle) + AlleriaUnity.GetAddDayTime(GameData.entryResult.payConfig[index].day, GameData.entryResult.currentTime > GameData.entryResult.expireTime ? GameData.entryResult.currentTime : GameData.entryResult.expireTime);
        }
        else
        {
            BuyConfirmTitle.text = GameData.GetText(TextConfigID.Mune_Txt_SbF);//"您正在购买：永久使用";
            BuyConfirmTime.text = string.Empty;
        }
    }

    private void OnClickBackBtn()
    {
        // Destroys the whole panel, cloned items included.
        Destroy(this.gameObject);
    }

    private void SendBuyItem()
    {
        Debug.Log("buy item id:" + BuyItemIndex);

        if (GameData.entryResult.payConfig[BuyItemIndex].type.Equals(PayItemType.pay.ToString()))
        {
            // GamePay invokes ShowPayFinish with the outcome once payment ends.
            GamePay.Instance.OnPay(GameData.entryResult.payConfig[BuyItemIndex], ShowPayFinish);
        }
        else if (GameData.entryResult.payConfig[BuyItemIndex].type.Equals(PayItemType.share.ToString()))
        {
        }

        BuyConfirmMenu.SetActive(false);
    }

    /// <summary>
    /// On success, the tip's OK button makes each Title on the canvas list recompute time, and
    /// closes this menu if the account is now forever.
    /// </summary>
    public void ShowPayFinish(bool success,string tip)
    {
        if (success)
        {
            GameMenuManage.Instance.SetNewTip(GameData.GetText(TextConfigID.Mune_Txt_PaySucces), GameData.GetText(TextConfigID.Mune_Txt_QWE), delegate()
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
                if (GameData.IsForever)
                {
                    OnClickBackBtn();
                }
            }, null);
        }
        else
        {
            GameMenuManage.Instance.SetNewTip(GameData.GetText(TextConfigID.Mune_Txt_PayFail), GameData.GetText(TextConfigID.Mune_Txt_QWE), null, null);
        }
    }

    /// <summary>
    /// Bound to the confirm panel's background button in Init.
    /// </summary>
    private void HideBuyConfirm()
    {
        BuyConfirmMenu.SetActive(false);
    }

	// Update is called once per frame
	void Update ()
    {
		
	}
}
