/*
 * Shows an integer on its Text every frame and steps it by one from the Add and Sub child buttons.
 * Optional callbacks can refuse a step, and each stored value is passed through
 * Game.GameMath.Clamp with Min and Max.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CounterController : MonoBehaviour
{
    private int _value;
    /// <summary>
    /// 当前选定的值
    /// </summary>
    public int CurrentValue
    {
        get { return _value; }
        set
        {
            _value = Game.GameMath.Clamp(value, Min, Max);
        }
    }

    /// <summary>
    /// 按了加号后的回调
    /// </summary>
    public Func<bool> OnAdd { get; set; }

    /// <summary>
    /// 按了减号后的回调
    /// </summary>
    public Func<bool> OnSub { get; set; }

    public int Min;
    public int Max = 100;

    // Use this for initialization
    void Start()
    {
        transform.Find("Add").GetComponent<Button>().onClick.AddListener(_add);
        transform.Find("Sub").GetComponent<Button>().onClick.AddListener(_sub);
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<Text>().text = CurrentValue.ToString();
    }

    private void _add()
    {
        // A missing callback allows the step; otherwise the step happens only when the callback
        // returns true.
        if (OnAdd == null || OnAdd())
        {
            CurrentValue++;
        }
    }

    private void _sub()
    {
        if (OnSub == null || OnSub())
        {
            CurrentValue--;
        }
    }
}
