/*
 * Plays a looping sprite-frame animation on this object's Image. SetFrame loads every sprite under
 * a Resources path, falling back to path2. It groups the sprites by the name prefix before the
 * first '_', keeps one group at random, sizes the RectTransform from the first frame and shows
 * frame 0. Update then steps one frame every 0.3 seconds, and OnDisable drops the frames so that
 * the next SetFrame loads them again. The file also holds GenericSingleton, which creates one
 * instance per type on first access.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

///<summary>
///作大量的UI的动作时采用以序列帧动作为主
///</summary>
public class ResultFrame : MonoBehaviour
{
    private Image _image;

    private Sprite[] allFrame;

    private float StartTime;
    private int index;

    private string framePath = string.Empty;       //序列帧存储路径
    private string framePath2 = string.Empty;       //可供选择的序列帧存储路径，不设置则使用framePath
    private readonly float speed = 0.3f;//序列帧播放速度

    private Image GetImage
    {
        get
        {
            if (_image == null)
            {
                _image = this.gameObject.GetComponent<Image>();
            }
            return _image;
        }
    }

    public void SetFrame(string path, string path2 = "")  //设置序列帧动作的路径
    {
        // With the IOS_CHECK login value the call returns at once, leaving the path, frames and
        // image untouched.
        switch ((LoginImageType)GameData.entryResult.loginkv)
        {
            case LoginImageType.NORMAL:
                break;
            case LoginImageType.IOS_CHECK:
                return;
        }
        framePath = path;
        framePath2 = path2;
        index = 0;//序列号置零
        InitFrame();
        SetImageSize();
        if (allFrame.Length > 0)
        {
            GetImage.sprite = allFrame[index];//设置图片
        }
        else
        {
            GetImage.sprite = null;
        }
        StartTime = Time.time;
    }

    void OnEnable()
    {
    }

    void InitFrame()
    {
        // Loads only while no frames are held; OnDisable is what clears them.
        if (allFrame == null)
        {
            allFrame = Resources.LoadAll<Sprite>(framePath);
        }
        // path2 is tried only when it is longer than one character.
        if (allFrame.Length == 0 && framePath2.Length > 1)
        {
            allFrame = Resources.LoadAll<Sprite>(framePath2);
        }
        if (allFrame.Length == 0)
        {
            Debug.LogError("not find " + framePath + "     " + framePath2);
            return;
        }
        //按名称前缀区分不同的动作
        var actionList = new System.Collections.Generic.List<string>();
        if (allFrame != null && allFrame.Length > 1)
        {
            for (int i = 0; i < allFrame.Length; i++)
            {
                // Names "win_01", "win_02" and "lose_01" give the prefixes "win" and "lose".
                string[] name = allFrame[i].name.Split('_');
                if (actionList.Count == 0)
                {
                    actionList.Add(name[0]);
                }
                else
                {
                    bool alreadyListed = false;
                    for (int j = 0; j < actionList.Count; j++)
                    {
                        if (actionList[j].Equals(name[0]))
                        {
                            alreadyListed = true;
                        }
                    }
                    if (!alreadyListed)
                    {
                        actionList.Add(name[0]);
                    }
                }
            }
        }
        //随机选择一个动作
        if (actionList.Count > 1)
        {
            // Unity's int Random.Range excludes the upper bound, so any group index can come out.
            int randomNum = Random.Range(0, actionList.Count);
            var tempList = new System.Collections.Generic.List<Sprite>();
            for (int k = 0; k < allFrame.Length; k++)
            {
                // The same prefix before the first '_' as the grouping above.
                if (allFrame[k].name.Split('_')[0] == actionList[randomNum])
                {
                    tempList.Add(allFrame[k]);
                }
            }
            // The held frames shrink to one group. A set with a single prefix keeps all its
            // frames.
            allFrame = tempList.ToArray();
        }
    }

    void OnDisable()
    {
        allFrame = null; //清空序列帧
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (allFrame != null && allFrame.Length > 0 && Time.time - StartTime > speed)
        {
            // Wraps back to 0 after the last frame.
            index = index == allFrame.Length - 1 ? 0 : index + 1;
            GetImage.sprite = allFrame[index];
            StartTime = Time.time;
        }
    }

    private RectTransform _imageRectTransform;

    private RectTransform GetImageRectTransform
    {
        get
        {
            if (_imageRectTransform == null)
            {
                _imageRectTransform = GetImage.GetComponent<RectTransform>();
            }
            return _imageRectTransform;
        }
    }

    ///<summary>
    ///根据图片大小修改Image size
    ///</summary>
    private void SetImageSize()
    {
        if (allFrame != null && allFrame.Length > 0)
        {
            Vector2 sizeNumbers = new Vector2(allFrame[0].texture.width, allFrame[0].texture.height);
            // Frames wider than 1.3:1 get width 700 and others width 500, with height keeping the
            // ratio. An 800x400 frame gives 700x350, and a 400x400 frame gives 500x500.
            if (sizeNumbers.x / sizeNumbers.y > 1.3f)
            {
                GetImageRectTransform.sizeDelta = new Vector2(700, 700 / (sizeNumbers.x / sizeNumbers.y));
            }
            else
            {
                GetImageRectTransform.sizeDelta = new Vector2(500, 500 / (sizeNumbers.x / sizeNumbers.y));
            }
        }
    }
}

///<summary>
///通用的单例模式
///</summary>
public class GenericSingleton<T> where T : class
{
    /// <summary>
    /// Volatile, so the unlocked null check sees a fully published instance.
    /// </summary>
    private static volatile T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (typeof(T))
                {
                    if (_instance == null)
                    {
                        // Finds a parameterless constructor even when it is non-public, so
                        // singleton types can hide theirs.
                        System.Reflection.ConstructorInfo ci = typeof(T).GetConstructor(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, new System.Type[0], new System.Reflection.ParameterModifier[0]);
                        _instance = (T)ci.Invoke(new object[0]);
                    }
                }
            }
            return _instance;
        }
    }
}
