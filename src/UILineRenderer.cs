using System;
using UnityEngine;

/// <summary>
/// A straight UI line: the object's rect is stretched and turned to join two local points.
/// </summary>
public class UILineRenderer : MonoBehaviour
{
    public float LineWidth = 2f;

    public void MakeSingleLine(Vector2 from, Vector2 to)
    {
        var rect = GetComponent<RectTransform>();
        var delta = to - from;
        rect.localPosition = (from + to) * 0.5f;
        rect.sizeDelta = new Vector2(Vector2.Distance(from, to), LineWidth);
        rect.localEulerAngles = new Vector3(0, 0, (float)(Math.Atan2(delta.y, delta.x) * 180 / Math.PI));
    }
}
