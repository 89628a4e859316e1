/*
 * Serializable holder for a Sprite array with a read-only indexer. Either CustomArray replaces the
 * array with empty slots: 4 or the given count.
 */
using System;
using UnityEngine;

[Serializable]
public class UGUISpriteFrames
{
    public Sprite[] Array;

    public Sprite this[int index]
    {
        get { return Array[index]; }
    }

    public void CustomArray()
    {
        Array = new Sprite[4];
    }

    public void CustomArray(int length)
    {
        Array = new Sprite[length];
    }
}
