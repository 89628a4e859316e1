using UnityEngine;
using UnityEngine.UI;

using Game;

/// <summary>
/// 加载动画
/// </summary>
public class Loading : MonoBehaviour
{
    public Sprite[] LoadingData;
    public Image image;

    private float _time;
    private int index;

    // Use this for initialization
    void Start()
    {
        _time = Time.time;
        index = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time - _time > 0.3f)
        {
            _time = Time.time;
            image.sprite = LoadingData[GetIndex()];
        }
    }

    private int GetIndex()
    {
        // Returns 0 after the last sprite so the animation loops; this assumes LoadingData is not
        // empty.
        index = index >= LoadingData.Length - 1 ? 0 : index + 1;
        return index;
    }
}
