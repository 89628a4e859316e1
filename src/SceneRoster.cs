using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes in their plainest working form: for each scene name, the root objects, the scripts
/// on them and the few editor values their code needs. Everything else a script finds by path is
/// scene content the engine makes as it is asked for.
/// </summary>
public static class SceneRoster
{
    [RuntimeInitializeOnLoadMethod]
    private static void Register()
    {
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
    }

    private static void Build(string name)
    {
        switch (name)
        {
            case "Title":
                BuildTitle();
                break;
        }
    }

    /// <summary>
    /// The scene's root canvas: tagged "Canvas", with a Canvas for the fades.
    /// </summary>
    private static GameObject Canvas(string name)
    {
        var canvas = new GameObject(name) { tag = "Canvas" };
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    private static void BuildTitle()
    {
        var title = Canvas("Canvas").AddComponent<Title>();
        // The expiry text sits in a panel of its own, which the title shows and hides.
        title.ExpireTimeText = title.transform.Find("palExpireTime/ExpireTimeText").GetComponent<Text>();
        if (WechatShare.Instance == null)
        {
            var share = new GameObject("WechatShare");
            share.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
            share.AddComponent<WechatShare>();
        }
        new GameObject("ExceptionHandler").AddComponent<ExceptionHandler>();
    }
}
