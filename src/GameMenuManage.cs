/*
 * Plain singleton that creates UI panels, loaded by path through AlleriaUnity.Load, as children of
 * the canvas from AlleriaUnity.GetCanvas. Each panel is fitted to that canvas by zeroing sizeDelta
 * and anchoredPosition. Nothing is created when no canvas is found. Only the tip panel and the
 * loading overlay are remembered, so those two are reused or removed; buy and expired panels are
 * created new on every call.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

//菜单管理
public class GameMenuManage
{
    //显示提示
    private TipMenu tipMenu;
    private readonly string tipPath = "Common/Tip";

    private readonly string BuyMenuPath = "BuyTime/BuyMenu";
    private readonly string TimeExpirePath = "Common/Lacktime";
    private readonly string loadingPath = "Load/Loading";

    private readonly string CartoonMenuPath = "Cartoon/Cartoon";


    #region 属性
    public static GameMenuManage Instance
    {
        get
        {
            return GenericSingleton<GameMenuManage>.Instance;
        }
    }
    #endregion

    /// <summary>
    /// Only one tip panel is shown at a time, so a new tip while one is open reuses it and replaces
    /// its text and callback; a closed one is not reused.
    /// </summary>
    public void SetNewTip(string tipdata, string btnName, Action callback, string cancelName = null)
    {
        GameObject Obj = AlleriaUnity.GetCanvas;
        if (tipMenu != null && tipMenu.gameObject.activeSelf)
        {
            tipMenu.Init(tipdata, btnName, callback,cancelName);
        }
        else if (Obj != null)
        {
            // Load yields the prefab, and the next line replaces it with the instantiated copy,
            // which is what later calls reuse.
            tipMenu = AlleriaUnity.Load<TipMenu>(tipPath);
            tipMenu = AlleriaUnity.InstantiateObj(tipMenu.gameObject, Obj).GetComponent<TipMenu>();
            RectTransform rect = tipMenu.GetComponent<RectTransform>();
            // Zero size and position fit the panel to its anchors on the canvas.
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
            tipMenu.Init(tipdata, btnName, callback, cancelName);
        }
    }

    //显示购买时间
    public void ShowBuyMenu()
    {
        GameObject Obj = AlleriaUnity.GetCanvas;
        if (Obj != null)
        {
            BuyMenu buyMenu = AlleriaUnity.Load<BuyMenu>(BuyMenuPath);
            buyMenu = AlleriaUnity.InstantiateObj(buyMenu.gameObject, Obj).GetComponent<BuyMenu>();
            RectTransform rect = buyMenu.GetComponent<RectTransform>();
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }
    }

    public void ShowTimeExpire()
    {
        GameObject Obj = AlleriaUnity.GetCanvas;
        if (Obj != null)
        {
            TimeExpireMenu timeExpireMenu = AlleriaUnity.Load<TimeExpireMenu>(TimeExpirePath);
            timeExpireMenu = AlleriaUnity.InstantiateObj(timeExpireMenu.gameObject, Obj).GetComponent<TimeExpireMenu>();
            RectTransform rect = timeExpireMenu.GetComponent<RectTransform>();
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;

            timeExpireMenu.Init(Game.GameData.GetText(TextConfigID.Can_TimeExpire), Game.GameData.GetText(TextConfigID.Can_GoPay),Game.GameData.GetText(TextConfigID.Can_GoShare));
        }
    }

    GameObject loading;
    /// <summary>
    /// True creates one overlay if none exists; false destroys it. A destroyed overlay compares
    /// equal to null in Unity, so the next show builds a new one.
    /// </summary>
    public void ShowLoading(bool show)
    {
        if (show)
        {
            GameObject Obj = AlleriaUnity.GetCanvas;
            if (Obj != null&&loading == null)
            {
                loading = AlleriaUnity.Load<GameObject>(loadingPath);
                loading = AlleriaUnity.InstantiateObj(loading.gameObject, Obj);
                RectTransform rect = loading.GetComponent<RectTransform>();
                rect.sizeDelta = Vector2.zero;
                rect.anchoredPosition = Vector2.zero;
            }
        }
        else
        {
            UnityEngine.Object.Destroy(loading);
        }
    }

    /// <summary>
    /// Shown only while the "Cartoon" preference is missing or not positive; any positive value
    /// suppresses it.
    /// </summary>
    public void ShowCartoonMenu()
    {
        int no = -1;
        if (PlayerPrefs.HasKey("Cartoon"))
        {
            no = PlayerPrefs.GetInt("Cartoon");
        }
        if (no > 0)
        {
            return;
        }
        GameObject Obj = AlleriaUnity.GetCanvas;
        if (Obj != null)
        {
            GameObject CartoonMenu = AlleriaUnity.Load<GameObject>(CartoonMenuPath);
            CartoonMenu = AlleriaUnity.InstantiateObj(CartoonMenu, Obj);
            RectTransform rect = CartoonMenu.GetComponent<RectTransform>();
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
        }
    }
}
