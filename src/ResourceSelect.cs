/*
 * Sets up a SliderBar child for choosing an amount of a named resource from 0 up to a maximum.
 * Plus and Minus move the slider by one step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceSelect : MonoBehaviour {

    private SliderBar _sliderBar;

	// Use this for initialization
	void Awake () {
        _sliderBar = transform.Find("sliderInt").GetComponent<SliderBar>();
	}

    /// <summary>
    /// 显示选择器
    /// </summary>
    public void ShowResourceSelect(string name,int max,int step,int current = 0)
    {
        // SliderBar builds its slider range in Start, so limits set later only affect clamping and
        // the cap in ChangeValue.
        _sliderBar.MaxValue = max;
        _sliderBar.MinValue = 0;
        _sliderBar.CurrentValue = current;
        _sliderBar.Step = step;
        transform.Find("txtName").GetComponent<Text>().text = name;
        // Shown as a suffix, e.g. max 500 gives /500.
        transform.Find("txtMax").GetComponent<Text>().text = "/"+max;
    }

    public void Plus()
    {
        _sliderBar.StepUp();
    }

    public void Minus()
    {
        _sliderBar.StepDown();
    }
}
