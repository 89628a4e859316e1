/*
 * Persistent receiver for native pay callbacks. AiBeiPayCallBack starts polling AiBeiPay.PayFinish
 * after 0.1 s, then every 5 s, until PayFinishReceive cancels it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class UnityCallBack : MonoBehaviour {
    private static UnityCallBack instance;

    #region 属性

    public static UnityCallBack Instance
    {
        get { return instance; }
    }
    #endregion

    void OnEnable()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Awake()
    {
        instance = this;
    }

	void Start ()
	{
	    DontDestroyOnLoad(this.gameObject);
	}

    void Update()
    {
    }

    #region Android 回调信息
    public void AiBeiPayCallBack(string info)
    {
        // Each call adds another repeating invoke; CancelInvoke by name stops all of them.
        InvokeRepeating("PayFinish", 0.1f, 5f);
    }

    void PayFinish()
    {
        AiBeiPay.Instance.PayFinish();
    }

    public void PayFinishReceive()
    {
        CancelInvoke("PayFinish");
    }
    #endregion

}
