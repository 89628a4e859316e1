/*
 * Plays an intro comic of seven sprites using two Image slots in turn: each page fades and scales
 * in on one slot while the previous page fades out and grows on the other. Init loads the sprites
 * and hides both slots, and Start shows the first page and hooks the jump button to NextCartoon.
 * The button reappears only after each page has been on screen for ShowTime. After the last page
 * the object removes itself and stores a flag in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class CartoonManage : MonoBehaviour {
    public Image[] Images;
    public Button JumpButton;
    public Image JumpImage;
    int cartoonIndex;
    readonly float CartoonInTime = 1;
    readonly float CartoonOutTime = 1;
    readonly float ShowTime = 1.5f;
    List<Sprite> spritesList = new List<Sprite>();
	// Use this for initialization
	void Awake () {
        Init();
	}

	void Start () {
        ShowCartoon(0);
        JumpButton.onClick.AddListener(NextCartoon);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Which of the two Images slots holds the page on screen; -1 means none yet, so the first
    /// ShowCartoon skips the fade-out.
    /// </summary>
    int lastID = -1;
    void Init()
    {
        for (int i = 0; i < Images.Length; i++)
        {
            Images[i].transform.localScale = Vector3.zero;
            Images[i].color = Color.clear;
        }
        lastID = -1;
        cartoonIndex = 0;

        // Loads Cartoon/1 through Cartoon/7 in order, so spritesList index 0 holds Cartoon/1.
        for (int i = 1; i <= 7; i++)
        {
            spritesList.Add(AlleriaUnity.Load<Sprite>("Cartoon/"+i));
        }

        Hashtable table = new Hashtable();
        // Bobs the jump hint 20 units down and back every 0.4 seconds, without end, in local
        // space.
        table.Add("position",JumpImage.transform.localPosition+new Vector3(0,-20,0));
        table.Add("time", 0.4f);
        table.Add("looptype", iTween.LoopType.pingPong);
        table.Add("islocal",true);
        iTween.MoveTo(JumpImage.gameObject, table);

        JumpButton.gameObject.SetActive(false);
    }

    void NextCartoon()
    {
        // With seven sprites this is index 6: the shown slot fades out, the object is destroyed
        // once that fade's time has passed, and Cartoon is set to 1.
        if (cartoonIndex == spritesList.Count - 1)
        {
            CartoonFinish(Images[lastID]);
            Destroy(this.gameObject,CartoonOutTime);
            PlayerPrefs.SetInt("Cartoon", 1);
        }
        else
        {
            cartoonIndex++;
            ShowCartoon(cartoonIndex);
        }
    }


    void ShowCartoon(int index)
    {
        cartoonIndex = index;
        if (lastID >= 0)
        {
            CartoonFinish(Images[lastID]);
        }
        // GetIndex is read before lastID changes, so it picks the slot not on screen; pages 0, 1,
        // 2 use slots 0, 1, 0.
        CartoonStart(Images[GetIndex], spritesList[index]);
        lastID = GetIndex;
    }

    //获得没显示的那个
    int GetIndex
    {
        get
        {
            if (lastID == 0)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// 漫画结束
    /// </summary>
    /// <param name="image"></param>
    void CartoonFinish(Image image)
    {
        Hashtable table = new Hashtable();
        table.Add("color", Color.clear);
        table.Add("time", CartoonOutTime);
        table.Add("easetype", iTween.EaseType.linear);
        iTween.ColorTo(image.gameObject, table);

        Hashtable table1 = new Hashtable();
        table1.Add("scale", new Vector3(2, 2, 2));
        table1.Add("time", CartoonOutTime);
        table1.Add("easetype", iTween.EaseType.easeInOutBack);
        iTween.ScaleTo(image.gameObject, table1);
    }

    /// <summary>
    /// 漫画开始
    /// </summary>
    /// <param name="image"></param>
    /// <param name="sprite"></param>
    void CartoonStart(Image image, Sprite sprite)
    {
        image.sprite = sprite;
        // Sibling position 1 draws the incoming page over the outgoing one.
        image.transform.SetSiblingIndex(1);
        image.color = Color.clear;
        image.transform.localScale = Vector3.zero;
        Hashtable table = new Hashtable();
        table.Add("color", Color.white);
        table.Add("time", CartoonInTime);
        table.Add("easetype", iTween.EaseType.linear);
        iTween.ColorTo(image.gameObject, table);

        Hashtable table1 = new Hashtable();
        table1.Add("scale", Vector3.one);
        table1.Add("time", CartoonInTime);
        table1.Add("easetype", iTween.EaseType.easeInOutBack);
        iTween.ScaleTo(image.gameObject, table1);

        JumpButton.gameObject.SetActive(false);
        // ShowTime (1.5 s) is longer than the 1 s fade-in, so the page settles before skipping is
        // possible.
        Invoke("ShowEnd", ShowTime);

    }

    void ShowEnd()
    {
        JumpButton.gameObject.SetActive(true);
    }
}
