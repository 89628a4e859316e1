using UnityEngine;

public static partial class SceneRoster
{
    static partial void BuildEnd()
    {
        // The credits scroll on the canvas, which plays their music.
        var canvas = Canvas("Canvas");
        canvas.AddComponent<AudioSource>();
        canvas.AddComponent<EndController>();
    }
}
