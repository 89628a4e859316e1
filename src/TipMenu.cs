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
    /// The callback runs before the panel is destroyed, so a callback that calls SetNewTip still
    /// finds this instance in place.
    /// </summary>
    void BtnClick()
    {
        if (CallBack != null)
        {
            CallBack();
        }
        CancelClick();
    }

    void CancelClick()
    {
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }
    // Update is called once per frame
    void Update () {
	
	}
}
