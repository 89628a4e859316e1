using System;
using UnityEngine;

/// <summary>
/// Runs a callback once after a delay, on a helper object in the current scene; a scene change
/// before then drops it.
/// </summary>
public class Timer : MonoBehaviour
{
    private Action _callback;

    public static Timer Repeater(float seconds, Action callback)
    {
        var timer = new GameObject("Timer").AddComponent<Timer>();
        timer._callback = callback;
        timer.Invoke("_run", seconds);
        return timer;
    }

    private void _run()
    {
        _callback();
        Destroy(gameObject);
    }
}
