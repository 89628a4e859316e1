/*
 * One row of the buy list. SetItem fills the texts from a PayConfig and stores a callback. The
 * button, wired in Start, passes this GameObject back to that callback, so the owner can read the
 * index from its name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ShopItem : MonoBehaviour
{
    public delegate void BuyCallBack(GameObject obj);

    public Text ItemNameText;
    public Text MoneyText;
    public GameObject HotIcon;//热销图标

    public Text HotText;//热销文字
    public Button BuyBtn;

    private BuyCallBack buyCallBack;

    public void SetItem(PayConfig pauConfig, BuyCallBack _buyCallBack)
    {
        buyCallBack = _buyCallBack;

        if (pauConfig.type.Equals(PayItemType.pay.ToString()))
        {
            // A negative day count means forever and shows the hot badge; zero or more shows the
            // day count with no badge.
            if (pauConfig.day < 0)
            {
                ItemNameText.text = Game.GameData.GetText(TextConfigID.ShopItem_Txt_YJS);//"使用时长 ：\n永久使用";
                HotIcon.SetActive(true);
                HotText.text = Game.GameData.GetText(TextConfigID.ShopItem_Txt_RX);//"热销";
            }
            else
            {
                ItemNameText.text = string.Format(Game.GameData.GetText(TextConfigID.ShopItem_Txt_SYTS),pauConfig.day);
                HotIcon.SetActive(false);
            }
            // The price is shown as the dollar string, unformatted.
            MoneyText.text = pauConfig.dollar;
        }
        else if(pauConfig.type.Equals(PayItemType.share.ToString()))
        {
            // Share options always show the hot badge and a share label in place of a price.
            ItemNameText.text = string.Format(Game.GameData.GetText(TextConfigID.ShopItem_Txt_ZS),pauConfig.day);
            MoneyText.text = Game.GameData.GetText(TextConfigID.Can_GoShare);
            HotIcon.SetActive(true);
            HotText.text = Game.GameData.GetText(TextConfigID.ShopItem_Txt_RX);//热销
        }
        // Runs after either branch; a type that is neither pay nor share only updates the stored
        // callback.
        AlleriaUnity.SetTextNewLine(ItemNameText);
    }
    public void Init()
    {
        // Clearing listeners first keeps a repeated Init from binding the handler twice.
        BuyBtn.onClick.RemoveAllListeners();
        BuyBtn.onClick.AddListener(OnClickBtn);
    }

    void OnClickBtn()
    {
        buyCallBack(this.gameObject);
    }

	// Use this for initialization
	void Start ()
    {
        Init();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
