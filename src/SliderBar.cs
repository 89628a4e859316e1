/*
 * Integer slider whose Unity Slider works in units of Step. The value shown and returned is the
 * slider position multiplied by Step and capped at MaxValue. A ValueChange hook can replace the
 * new value before it is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SliderBar : MonoBehaviour
{
    public int MinValue;
    public int MaxValue = 100;
    /// <summary>
    /// 一格的步长
    /// </summary>
    public int Step = 1;
    /// <summary>
    /// 要发放的数据
    /// </summary>
    public object Data;

    /// <summary>
    /// Receives the bar, the old value and the proposed value, and returns the value to keep.
    /// </summary>
    public Func<SliderBar, int, int, int> ValueChange;

    private Slider _slider;
    private Text _txtCurrent;

    private int _currentValue;
    /// <summary>
    /// 当前的值
    /// </summary>
    public int CurrentValue
    {
        get { return _currentValue; }
        set 
        {
            _currentValue = value;
            // Value 35 with Step 10 puts the slider at 3.5.
            _slider.value = (float)_currentValue / Step;
        }
    }

    // Use this for initialization
    public void Awake()
    {
        _slider = transform.GetComponent<Slider>();
        _txtCurrent = transform.Find("txtCurrent").GetComponent<Text>();
    }


    // Use this for initialization
    void Start()
    {
        // Range in step units: MaxValue 100 with Step 10 gives 10.
        _slider.maxValue = (float)MaxValue / Step;
        _slider.minValue = (float)MinValue / Step;
        _txtCurrent.text = _currentValue.ToString();
        _slider.onValueChanged.AddListener(ChangeValue);
    }

    public void ChangeValue(float scrollValue)
    {
        int old = CurrentValue;
        // Rounds up to a whole step, e.g. 3.2 with Step 10 gives 40, and caps the result at
        // MaxValue.
        int newValue = (int)Math.Min(Math.Ceiling(scrollValue) * Step, MaxValue);
        if (ValueChange != null)
        {
            CurrentValue = ValueChange(this, old, newValue);
        }
        else
        {
            CurrentValue = newValue;
        }

        _txtCurrent.text = CurrentValue.ToString();
    }

    public void StepUp()
    {
        // Clamped to MinValue and MaxValue, unlike dragging, which is only capped at the top.
        CurrentValue = Mathf.Clamp(CurrentValue + Step, MinValue, MaxValue);
    }

    public void StepDown()
    {
        CurrentValue = Mathf.Clamp(CurrentValue - Step, MinValue, MaxValue);
    }
}
