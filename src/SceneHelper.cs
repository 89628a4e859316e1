/*
 * Loads scenes either in one step or in two. In the two-step case, PreloadScene starts an
 * asynchronous load held before activation and ToScene later lets it activate; for scenes that
 * were not preloaded, ToScene falls back to a synchronous load. Names passed to ToScene are
 * recorded, and PreloadScene ignores both recorded and already pending names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene loader helper.
/// 
/// 说明: 此类用于做场景加载的预加载，场景切换时保留上个场景等核心功能，通过此模块，可以方便地进行场景切换。
/// </summary>
public static class SceneHelper
{
    /// <summary>
    /// Pending preloads by scene name; an entry leaves when ToScene activates it.
    /// </summary>
    private static Dictionary<string, AsyncOperation> _sceneLoaders;
    private static List<string> _loadedScene;

    /// <summary>
    /// 初始化.
    /// </summary>
    static SceneHelper()
    {
        _sceneLoaders = new Dictionary<string, AsyncOperation>();
        _loadedScene = new List<string>();
    }

    public static void PreloadScene(string name, bool singleOrAdditive = true )
    {
        if (!_sceneLoaders.ContainsKey(name) && !_loadedScene.Contains(name))
        {
            AsyncOperation loader = SceneManager.LoadSceneAsync(name, singleOrAdditive ? LoadSceneMode.Single : LoadSceneMode.Additive);
            loader.allowSceneActivation = false;

            _sceneLoaders.Add(name, loader);
        }

    }
    
    /// <summary>
    /// 切换场景.
    /// </summary>
    public static void ToScene(string name, bool singleOrAdditive = true)
    {
        // For a preloaded scene, the mode chosen at preload applies and singleOrAdditive here is
        // ignored.
        if (_sceneLoaders.ContainsKey(name))
        {
            AsyncOperation op = _sceneLoaders[name];

            _sceneLoaders.Remove(name);

            op.allowSceneActivation = true;
        }

        else
        {
            SceneManager.LoadScene(name, singleOrAdditive ? LoadSceneMode.Single : LoadSceneMode.Additive);
        }

        // Names are never removed, not even by Unload, so a scene once entered is not preloaded
        // again and ToScene loads it synchronously.
        if(!_loadedScene.Contains(name))
        {
            _loadedScene.Add(name);
        }
    }


    public static void Unload(string name)
    {
        Scene scene = SceneManager.GetSceneByName(name);
        if (scene.isLoaded)
        {
            SceneManager.UnloadSceneAsync(scene);
        }


    }

    public static bool IsInScene(string name)
    {
        return SceneManager.GetActiveScene().name == name;
    }

    public static void Reload()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

}
