using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes in their plainest working form: for each scene name, the root objects, the scripts
/// on them and the few editor values their code needs. Everything else a script finds by path is
/// scene content the engine makes as it is asked for.
/// </summary>
public static partial class SceneRoster
{
    [RuntimeInitializeOnLoadMethod]
    private static void Register()
    {
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        DefinePrefabs();
    }

    /// <summary>
    /// The menus and buttons any scene may copy: the script on each, the parts its code finds as
    /// children and the prefab's own wiring.
    /// </summary>
    private static void DefinePrefabs()
    {
        var buy = Resources.Load<BuyMenu>("BuyTime/BuyMenu");
        buy.P_ShopItem = buy.transform.Find("P_ShopItem").GetComponent<ShopItem>();
        // The confirm button and its texts sit in the confirm panel, shown once an item is chosen.
        var confirm = buy.transform.Find("BuyConfirmMenu");
        buy.BuyConfirmMenu = confirm.gameObject;
        buy.BuyBtn = Labelled<Button>(confirm, "BuyBtn");
        buy.BuyConfirmTitle = confirm.Find("BuyConfirmTitle").GetComponent<Text>();
        buy.BuyConfirmTime = confirm.Find("BuyConfirmTime").GetComponent<Text>();
        var expire = Resources.Load<TimeExpireMenu>("Common/Lacktime");
        expire.GoPay = Labelled<Button>(expire.transform, "GoPay");
        expire.GoShare = Labelled<Button>(expire.transform, "GoShare");
        var cartoon = Resources.Load<GameObject>("Cartoon/Cartoon").AddComponent<CartoonManage>();
        cartoon.Images = Children<Image>(cartoon.transform, "Image1", "Image2");
        var setting = Resources.Load<GameObject>("Common/Setting").AddComponent<SettingController>();
        // The fight speed toggles, slowest first; one speed is chosen.
        var speeds = setting.transform.Find("Options/FightSpeed");
        Grouped(speeds, Children<Toggle>(speeds, "Speed0", "Speed1", "Speed2"));
        var save = Resources.Load<SaveSelectController>("Title/palSave");
        save.transform.Find("btnBack").GetComponent<Button>().onClick.AddListener(save.Hide);
        var kingdom = Resources.Load<KingdomController>("Select/btnKingdomSelect");
        kingdom.GetComponent<Button>().onClick.AddListener(kingdom.SelectKingdom);
    }

    private static void Build(string name)
    {
        switch (name)
        {
            case "Title":
                BuildTitle();
                break;
            case "Select":
                BuildSelect();
                break;
            case "Main":
                BuildMain();
                break;
            case "End":
                BuildEnd();
                break;
            case "Battle":
                BuildBattle();
                break;
            case "Fight":
                BuildFight();
                break;
            case "Duel":
                BuildDuel();
                break;
        }
    }

    static partial void BuildSelect();
    static partial void BuildMain();
    static partial void BuildEnd();
    static partial void BuildBattle();
    static partial void BuildFight();
    static partial void BuildDuel();
    static partial void BuildOrderPanels(DominationController domination);

    /// <summary>
    /// The scene's root canvas: tagged "Canvas", with a Canvas for the fades.
    /// </summary>
    private static GameObject Canvas(string name)
    {
        var canvas = new GameObject(name) { tag = "Canvas" };
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    /// <summary>
    /// The components T on the children named, in that order, as an editor array holds them.
    /// </summary>
    private static T[] Children<T>(Transform parent, params string[] names)
    {
        return names.Select(n => parent.Find(n).GetComponent<T>()).ToArray();
    }

    /// <summary>
    /// Toggles that pick one: a ToggleGroup on holder, as the editor makes them.
    /// </summary>
    private static void Grouped(Transform holder, params Toggle[] toggles)
    {
        var group = holder.gameObject.AddComponent<ToggleGroup>();
        foreach (var toggle in toggles) { toggle.group = group; }
    }

    /// <summary>
    /// A button or toggle with its label, a Text child, as the editor makes them.
    /// </summary>
    private static T Labelled<T>(Transform parent, string name)
    {
        var control = parent.Find(name);
        control.Find("Text").GetComponent<Text>();
        return control.GetComponent<T>();
    }

    private static void BuildTitle()
    {
        // First, so what goes wrong while the scene starts is reported too.
        new GameObject("ExceptionHandler").AddComponent<ExceptionHandler>();
        var title = Canvas("Canvas").AddComponent<Title>();
        // The buttons wait for the login; the difficulty is one choice, Normal to begin with.
        title.BtnsPanel = title.transform.Find("BtnsPanel").gameObject;
        title.BtnsPanel.SetActive(false);
        var difficulty = Children<Toggle>(title.transform, "EasyToggle", "NormalToggle", "DifficultyToggle");
        title.EasyToggle = difficulty[0];
        title.NormalToggle = difficulty[1];
        title.DifficultyToggle = difficulty[2];
        Grouped(title.transform, difficulty);
        title.NormalToggle.isOn = true;
        // The expiry text sits in a panel of its own, which the title shows and hides.
        title.ExpireTimeText = title.transform.Find("palExpireTime/ExpireTimeText").GetComponent<Text>();
        // The scenario list is part of the scene; it hides itself at load.
        title.transform.Find("palScenario").GetComponent<ScenarioSelectController>();
        // A scenario button's label.
        Resources.Load<GameObject>("Title/btnSave").transform.Find("Text").GetComponent<Text>();
        var about = title.P_AboutShareMenu = title.transform.Find("palAboutShare").GetComponent<AboutShareMenu>();
        about.ShareButton = Labelled<Button>(about.transform, "ShareButton");
        about.WechatShareButton = Labelled<Button>(about.transform, "WechatShareButton");
        about.ToggleBtn = Children<Toggle>(about.transform, "tglAbout", "tglMarker", "tglContact", "tglShare");
        Grouped(about.transform, about.ToggleBtn);
        about.Panles = Children<Transform>(about.transform, "palAbout", "palMarker", "palContact", "palShare").Select(t => t.gameObject).ToArray();
        // Hidden until the about button opens it, after the texts have loaded.
        about.gameObject.SetActive(false);
        if (WechatShare.Instance == null)
        {
            var share = new GameObject("WechatShare");
            share.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
            share.AddComponent<WechatShare>();
        }
    }
}
