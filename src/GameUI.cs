/*
 * Static UI helpers for the game: screen resolution setup, rich-text and time formatting, dialogs
 * spawned as prefabs under the object tagged "Canvas" through AlleriaUnity.Instantiate,
 * iTween-driven move, scale and fade transitions, sound playback and sprite lookup by resource
 * path. Transitions that act when they end attach a completion callback through iTweenHelper
 * before starting the tween; the callbacks either deactivate the object or load a scene. Battle
 * and fight background paths also depend on the login image type in Game.GameData.entryResult. The
 * only mutable state is firstEntry, which makes InitGameUI act once.
 */
#region using

using Game.Data;
using Game.GameProxy;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

#endregion

/// <summary>
/// 游戏UI工具
/// </summary>
public static class GameUI
{
    #region 常量定义
    /// <summary>
    /// 标准屏幕宽度
    /// </summary>
    public const int STANDARD_SCREEN_WIDTH = 750;
    /// <summary>
    /// 标准屏幕高度
    /// </summary>
    public const int STANDARD_SCREEN_HEIGHT = 1334;
    /// <summary>
    /// 最佳屏幕比例
    /// </summary>
    public const float BEST_SCREEN_SCALE = 1.6f;

    #region Text formatting
    public const string FORMAT_NORMAL = "";//通知内容
    public const string FORMAT_SUCCESS = "";//主角名字
    public const string FORMAT_DANGER = "";//武将名字
    public const string FORMAT_WARNING = "";//选择框
    #endregion

    #endregion

    #region 成员变量
    /// <summary>
    /// 是否第一次进入
    /// </summary>
    private static bool firstEntry = true;
    #endregion

    //初始化屏幕
    public static void InitGameUI()
    {
        // firstEntry is cleared after the first call, so later calls return without touching the
        // resolution.
        if (firstEntry)
        {
            if (Application.isMobilePlatform)
            {
                SetScreenResolution(ScreenMode.FullScreen);
            }
            else
            {
                SetScreenResolution(ScreenMode.FullScreen);
            }
            firstEntry = false;
        }
    }
    /// <summary>
    /// 设置屏幕分辨率
    /// </summary>
    /// <param name="mode"></param>
    public static void SetScreenResolution(ScreenMode mode)
    {
        //屏幕分辨率
        int width = 1200;
        int height = 2134;

        // Normal and FullScreen both use the 1200×2134 size above, windowed and full screen
        // respectively; Min uses the standard 750×1334 windowed; any other mode value changes
        // nothing.
        switch (mode)
        {
            //全局屏幕宽度设置
            case ScreenMode.Normal:
                Screen.SetResolution(width, height, false);
                break;
            //全局屏幕宽度设置
            case ScreenMode.Min:
                Screen.SetResolution(STANDARD_SCREEN_WIDTH, STANDARD_SCREEN_HEIGHT, false);
                break;
            //全屏设置
            case ScreenMode.FullScreen:
                Screen.SetResolution(width, height, true);
                break;
        }
    }

    #region 文字格式化

    /// <summary>
    /// 粮草格式化
    /// </summary>
    /// <param name="current"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static string FormatStamina(int current, int max)
    {
        // Only a value below max is wrapped in a color tag: (30, 100) gives
        // "<color=black>30</color>/100", while (100, 100) gives "100/100".
        return (current < max ? "<color=black>" + current + "</color>" : current.ToString())
                + "/" + max;
    }

    /// <summary>
    /// 属性格式化（fight界面）
    /// </summary>
    /// <param name="prop"></param>
    /// <returns></returns>
    public static string FormatProperty(int prop)
    {
        string text = prop.ToString();

        // Thresholds 30, 60, 80 and 90 split prop into five bands, each of which wraps the number
        // in a color tag; 75, for example, falls in the band below 80.
        if (prop < 30)
        {
            text = "<color=black>" + prop + "</color>";
        }
        else if (prop < 60)
        {
            text = "<color=black>" + prop + "</color>";
        }
        else if (prop < 80)
        {
            text = "<color=black>" + prop + "</color>";
        }
        else if (prop < 90)
        {
            text = "<color=black>" + prop + "</color>";
        }
        else
        {
            text = "<color=black>" + prop + "</color>";
        }

        return text;
    }
    /// <summary>
    /// 提示时属性格式化
    /// </summary>
    /// <param name="prop"></param>
    /// <returns></returns>
    public static string FormatPropertyForMessage(int prop)
    {
        // The checks are not else-if, so later ones override earlier ones and their order matters:
        // 85 gets FORMAT_WARNING, 50 gets FORMAT_DANGER, 25 matches both lower checks and ends
        // with FORMAT_NORMAL, and 60 to 79 keep no prefix.
        string format = string.Empty;
        if (prop >= 80)
        {
            format = FORMAT_WARNING;
        }
        if (prop < 60)
        {
            format = FORMAT_DANGER;
        }
        if (prop < 30)
        {
            format = FORMAT_NORMAL;
        }
        return Format(format, prop);
    }


    /// <summary>
    /// Extension on any object; these three methods prefix content with the matching format
    /// constant through Format, which appends content.ToString().
    /// </summary>
    public static string FormatSuccess(this object content)
    {
        return Format(FORMAT_SUCCESS, content);
    }

    public static string FormatWarning(this object content)
    {
        return Format(FORMAT_WARNING, content);
    }

    public static string FormatDanger(this object content)
    {
        return Format(FORMAT_DANGER, content);
    }

    internal static string Format(string formatStr, object content)
    {
        return formatStr + content.ToString();
    }

    /// <summary>
    /// 把时间显示为“时 : 分 : 秒”
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string FormatTime(int seconds)
    {
        // Splits a count of seconds into hours, minutes and seconds, each padded to two digits:
        // 3725 gives 1 h, 2 min, 5 s, printed "01:02:05". Hours above 99 print with more digits.
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds % 3600) / 60, seconds % 60);
    }
    #endregion

    #region Prefab Instantiate
    /// <summary>
    /// 获取当前UI的根结点
    /// </summary>
    /// <returns></returns>
    public static Transform GetCurrentRootUI()
    {
        // Uses the first active object tagged "Canvas" as the UI root; when none exists this
        // returns null and each Show method below then does nothing.
        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        if (canvas == null)
        {
            return null;
        }
        else
        {
            return canvas.transform;
        }
    }

    /// <summary>
    /// 显示自定义提示框
    /// </summary>
    /// <param name="message"></param>
    public static void ShowConfirmBox(string message, System.Action yes, System.Action no = null, Sprite image = null, bool hideCancel = false)
    {
        var oCanvas = GetCurrentRootUI();

        if (oCanvas != null)
        {
            // The prefab is parented at the canvas origin; its controller gets the image before
            // Show receives the message, callbacks and cancel flag.
            GameObject confirmObj = AlleriaUnity.Instantiate<GameObject>("Common/ConfirmBox", oCanvas);
            confirmObj.GetComponent<ConfirmBoxController>().Image = image;
            confirmObj.GetComponent<ConfirmBoxController>().Show(message, yes, hideCancel, no);
        }
    }
    //武将详情
    public static void ShowGeneralDetail(General general)
    {
        var oCanvas = GetCurrentRootUI();

        if (oCanvas != null)
        {
            GameObject detailObj = AlleriaUnity.Instantiate<GameObject>("Common/GeneralDetail", oCanvas);
            detailObj.GetComponent<GeneralDetail>().Show(general);
        }
    }

    /// <summary>
    /// 显示读取窗口
    /// </summary>
    public static void ShowGameLoad()
    {
        var oCanvas = GetCurrentRootUI();

        if (oCanvas != null)
        {
            GameObject savePanel = AlleriaUnity.Instantiate<GameObject>("Title/palSave", oCanvas);
            savePanel.GetComponent<SaveSelectController>().Show(SaveSelectController.Usage.Load);
        }
    }

    /// <summary>
    /// 显示设定窗口
    /// </summary>
    public static void ShowSetting()
    {
        var oCanvas = GetCurrentRootUI();
        if (oCanvas != null)
        {
            AlleriaUnity.Instantiate<GameObject>("Common/Setting", oCanvas);
        }
    }
    #endregion

    #region 动画效果

    /// <summary>
    /// 移出界面
    /// </summary>
    /// <param name="go"></param>
    /// <param name="direction"></param>
    public static void MoveOut(GameObject go, Vector2 direction, bool disableAfter = true)
    {
        // An inactive object is left alone. With disableAfter, a completion callback deactivates
        // the object once it has slid off screen; the slide takes 0.5 s with ease-in cubic.
        if (!go.activeSelf)
        {
            return;
        }
        var destination = _getMoveDestination(go.transform.localPosition, direction);
        if (disableAfter)
        {
            iTweenHelper.AttachiTweenCompleteEvent(go, _disableGameObject, go);
        }
        iTweenHelper.LocalMoveTo(go, destination, 0.5F, 0F, false, iTween.EaseType.easeInCubic);
    }

    /// <summary>
    /// 移入界面
    /// </summary>
    /// <param name="go"></param>
    /// <param name="destination"></param>
    /// <param name="direction"></param>
    public static void MoveIn(GameObject go, Vector2 destination, Vector2 direction)
    {
        // Only an inactive object is brought in. It is placed one screen away on the side opposite
        // direction and slid to destination: with destination (0, 0), direction up and a
        // 1334-pixel-high screen it starts at (0, -1334).
        if (go.activeSelf)
        {
            return;
        }
        go.transform.localPosition = _getMoveDestination(destination, -direction);
        go.SetActive(true);
        iTweenHelper.LocalMoveTo(go, destination, 0.5F, 0F, false, iTween.EaseType.easeOutCubic);
    }

    /// <summary>
    /// Offsets by one full screen height for up or down and one screen width for left or right; any
    /// other vector, such as a diagonal or zero, returns currentPosition unchanged. Screen size in
    /// pixels is applied to a local position.
    /// </summary>
    static Vector2 _getMoveDestination(Vector2 currentPosition, Vector2 direction)
    {
        Vector2 destination = currentPosition;
        //上下
        if (direction == Vector2.up || direction == Vector2.down)
        {
            destination += direction * Screen.height;
        }
        //左右
        if (direction == Vector2.left || direction == Vector2.right)
        {
            destination += direction * Screen.width;
        }
        return destination;
    }

    /// <summary>
    /// Completion callback shape: the tweened object arrives as the untyped parameter and is cast
    /// back to GameObject.
    /// </summary>
    static void _disableGameObject(object obj)
    {
        (obj as GameObject).SetActive(false);
    }

    /// <summary>
    /// 缩小界面
    /// </summary>
    /// <param name="go"></param>
    public static void ScaleOut(GameObject go, bool disableAfter = true)
    {
        // Shrinks to zero over 0.6 s whether or not the object is active; without disableAfter it
        // stays active at zero scale.
        if (disableAfter)
        {
            iTweenHelper.AttachiTweenCompleteEvent(go, _disableGameObject, go);
        }
        iTweenHelper.ScaleTo(go, Vector2.zero, 0.6f, 0F, false, iTween.EaseType.easeOutCubic);
    }

    /// <summary>
    /// 放大界面
    /// </summary>
    /// <param name="go"></param>
    public static void ScaleIn(GameObject go)
    {
        // The current scale is the target: the object starts at half of it and overshoots back
        // over 0.3 s with ease-in-out back, so a scale of 1 starts at 0.5.
        var originalScale = go.transform.localScale;
        //save local scale
        go.SetActive(true);
        go.transform.localScale = originalScale * 0.5F;
        iTweenHelper.ScaleTo(go, originalScale, 0.3F, 0F, false, iTween.EaseType.easeInOutBack);
    }

    /// <summary>
    /// 淡出界面并切换场景
    /// </summary>
    /// <param name="sceneName"></param>
    public static void FadeOut(string sceneName)
    {
        // Fades the last Canvas returned by FindObjectsOfType over 1 s; only a non-empty sceneName
        // attaches the scene load, so an empty one just fades.
        Canvas screenCover = Object.FindObjectsOfType<Canvas>().LastOrDefault();
        if (screenCover != null)
        {
            GameObject go = screenCover.gameObject;
            if (!string.IsNullOrEmpty(sceneName))
            {
                iTweenHelper.AttachiTweenCompleteEvent(go, _loadNewScene, sceneName);
            }
            iTweenHelper.UIFadeOut(go, 1f, 0);
        }
    }

    /// <summary>
    /// 淡入界面
    /// </summary>
    public static void FadeIn()
    {
        // Same canvas choice as FadeOut, fading in over 1 s with no callback.
        Canvas screenCover = Object.FindObjectsOfType<Canvas>().LastOrDefault();
        if (screenCover != null)
        {
            iTweenHelper.UIFadeIn(screenCover.gameObject, 1f, 0);
        }
    }
    static void _loadNewScene(object name)
    {
        // The scene name arrives as the callback's object parameter, set from sceneName in
        // FadeOut.
        SceneHelper.ToScene(name.ToString(), true);
    }
    #endregion

    #region 声音


    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="go"></param>
    /// <param name="soundName"></param>
    public static void PlaySound(GameObject go, string soundName)
    {
        // A missing clip plays nothing. An AudioSource is added on first use and reused
        // afterwards; PlayOneShot lets sounds overlap on it.
        AudioClip au = AlleriaUnity.Load<AudioClip>(soundName);
        if (au != null)
        {
            AudioSource audioSource = go.GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = go.AddComponent<AudioSource>();
            }
            audioSource.PlayOneShot(au);
        }
    }

    /// <summary>
    /// 开关声音
    /// </summary>
    /// <param name="on"></param>
    public static void ToggleGlobalAudio(bool on = true)
    {
        // AudioListener.pause halts all audio; the default on = true resumes it, and each branch
        // writes only when the state changes.
        if (!on)
        {
            if (!AudioListener.pause)
            {
                AudioListener.pause = true;
            }
        }
        else
        {
            if (AudioListener.pause)
            {
                AudioListener.pause = false;
            }
        }
    }

    #endregion

    #region 特效


    /// <summary>
    /// 播放特效
    /// </summary>
    /// <param name="go"></param>
    /// <param name="effectName"></param>
    public static void PlayEffect(GameObject go, string effectName)
    {
        // The effect prefab becomes a child of go at its local origin; the copy is not returned.
        AlleriaUnity.Instantiate<GameObject>(effectName, go.transform);
    }

    #endregion

    #region 图片

    /// <summary>
    /// 获取装备图标
    /// </summary>
    /// <param name="equipment"></param>
    /// <returns></returns>
    public static Sprite GetEquipmentImage(Equipment equipment)
    {
        return null;
    }

    /// <summary>
    /// 获取城市图片
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static Sprite GetCityImage(int color, string param = "")
    {
        // param goes between the prefix and color: color 2 with no param loads "City/icon_city_2",
        // with param "a" it loads "City/icon_city_a2".
        return AlleriaUnity.Load<Sprite>("City/icon_city_" + param + color);
    }

    /// <summary>
    /// 获取武将头像图片
    /// </summary>
    /// <param name="general"></param>
    /// <returns></returns>
    public static Sprite GetGeneralImage(General general)
    {
        //头像 如果 = 0 取ID
        short key;
        // An AvatarId of 0 falls back to the general's own Id: Id 12 with AvatarId 0 loads
        // "Face/general12".
        if (general.AvatarId == 0)
            key = general.Id;
        else
            key = general.AvatarId;
        return AlleriaUnity.Load<Sprite>("Face/general" + key);
    }
    public static Sprite GetBattleFieldImage(City city)
    {
        // IOS_CHECK reads from the BattleField2 folder, other login types from BattleField; either
        // way "Battle/BattleField/map1" is tried when the city's map is not found.
        switch ((LoginImageType)Game.GameData.entryResult.loginkv)
        {
            case LoginImageType.NORMAL:
                return AlleriaUnity.LoadAny<Sprite>("Battle/BattleField/map" + city.BattleFieldId, "Battle/BattleField/map1");
            case LoginImageType.IOS_CHECK:
                return AlleriaUnity.LoadAny<Sprite>("Battle/BattleField2/map" + city.BattleFieldId, "Battle/BattleField/map1");
            default:
                return AlleriaUnity.LoadAny<Sprite>("Battle/BattleField/map" + city.BattleFieldId, "Battle/BattleField/map1");
        }
    }
    /// <summary>
    /// 获取战斗界面背景图片
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    public static Sprite GetFightFieldImage(FightField field)
    {
        // A null field uses key 1. IOS_CHECK appends "_2", so field 3 loads "Fight/fightback3_2";
        // a null entryResult or any other login type loads the plain path.
        int key = field != null ? field.Id : 1;
        if (Game.GameData.entryResult != null)
        {
            switch ((LoginImageType)Game.GameData.entryResult.loginkv)
            {
                case LoginImageType.NORMAL:
                    return AlleriaUnity.Load<Sprite>("Fight/fightback" + key);
                case LoginImageType.IOS_CHECK:
                    return AlleriaUnity.Load<Sprite>("Fight/fightback" + key + "_2");
                default:
                    break;
            }
        }

        return AlleriaUnity.Load<Sprite>("Fight/fightback" + key);
    }
    #endregion
}
