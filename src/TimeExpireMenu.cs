/*
 * Panel shown when play time runs out, offering to open the buy menu or to share; either choice
 * closes it. Init sets the texts, and Start wires the buttons and hides share unless shareTime is
 * negative.
 */
using UnityEngine;
using UnityEngine.UI;

//时间过期菜单
public class TimeExpireMenu : MonoBehaviour
{
    public Text DataText;
    public Button GoPay;
    public Button GoShare;
	// Use this for initialization
	void Start ()
    {
        GoPay.onClick.AddListener(GoPayClick);
        GoShare.onClick.AddListener(GoShareClick);
        // Matches the condition under which ShareFinish reports a share to the server.
        GoShare.gameObject.SetActive(Game.GameData.entryResult.shareTime < 0);
    }

    public void Init(string data,string gopaytext,string gosharetext)
    {
        DataText.text = data;
        GoPay.GetComponentInChildren<Text>().text = gopaytext;
        GoShare.GetComponentInChildren<Text>().text = gosharetext;
    }

    void GoPayClick()
    {
        GameMenuManage.Instance.ShowBuyMenu();
        Destroy(this.gameObject);
    }

    void GoShareClick()
    {
        GameInvok.Instance.ShareGame();
        Destroy(this.gameObject);
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
