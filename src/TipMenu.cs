using System;
using UnityEngine;
using UnityEngine.UI;

public class TipMenu : MonoBehaviour
{
    //提示信息按钮
    public Text TipText;
    public Text OkBtnText;
    public Text CancelBtnText;
    public Button OkBtn;
    public Button CancelBtn;
    private Action CallBack;

    // Use this for initialization
    void Start ()
    {
        OkBtn.onClick.RemoveAllListeners();
        OkBtn.onClick.AddListener(BtnClick);

        CancelBtn.onClick.RemoveAllListeners();
        CancelBtn.onClick.AddListener(CancelClick);
    }

    /// <summary>
    /// An empty or null cancelName hides the cancel button and centres OK. Otherwise OK moves 200
    /// units left.
    /// </summary>
    public void Init(string tipData,string btnName,Action callback,string cancelName)
    {
        TipText.text = tipData;
        AlleriaUnity.SetTextNewLine(TipText);
        OkBtnText.text = btnName;
        CallBack = callback;
        bool hasCancel = !string.IsNullOrEmpty(cancelName);
        CancelBtn.gameObject.SetActive(hasCancel);
        RectTransform rect = OkBtn.GetComponent<RectTransform>();
        if (hasCancel)
        {
            CancelBtnText.text = cancelName;
            rect.anchoredPosition = new Vector2(-200,rect.anchoredPosition.y);
        }
        else
        {
            rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
        }
    }

    /// <summary>
    /// The panel is closed before the callback runs, so a tip the callback raises gets a panel of
    /// its own.
    /// </summary>
    void BtnClick()
    {
        CancelClick();
        if (CallBack != null)
        {
            CallBack();
        }
    }

    void CancelClick()
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
