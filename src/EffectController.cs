using System;
using UnityEngine;

public class EffectController : MonoBehaviour
{
    /// <summary>
    /// 存活时间
    /// </summary>
    public float LiveTime;

    /// <summary>
    /// 保持存活
    /// </summary>
    public bool KeepLive;

    /// <summary>
    /// 回调
    /// </summary>
    public Action CallBack { get; set; }

    private float _timer;

    // Use this for initialization

    void Start()
    {
        _timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // _timer is -1 after firing, so the effect triggers only once.
        if (_timer < 0)
            return;

        _timer += Time.deltaTime;
        if (_timer > LiveTime)
        {
            _timer = -1;

            // With KeepLive the object stays but the timer stops. The callback still runs after a
            // destroy request because destruction is deferred.
            if (!KeepLive)
            {
                Destory();
            }

            if (CallBack != null)
            {
                CallBack();
            }
        }
    }

    public void Destory()
    {
        DestroyObject(gameObject);
    }
}
