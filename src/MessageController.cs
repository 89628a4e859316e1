/*
 * Types a message onto a Text a character at a time. ShowMessage resets the state and starts
 * typing after a delay. Update advances a fractional length by ShowSpeed per second, but by at
 * most one step per frame. A rich-text color span or a backslash escape is appended in one step,
 * so the tag or escape is never shown half-written. When typing passes the end, the callback runs
 * after the given time, and the parent can then be hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class MessageController : MonoBehaviour
{
    private string _message;
    private float _showLength;
    private Text _text;
    private UnityEngine.UI.Image titleimage;

    private Action _callback;
    private float _time;
    private bool _hideParent;

    /// <summary>
    /// True only while typing; ShowMessage keeps it false until the delay ends.
    /// </summary>
    public bool Showing { private set; get; }

    private float ShowSpeed = 20;

    /// <summary> 标题图片 </summary>
    private UnityEngine.UI.Image Titleimage
    {
        get
        {
            if (titleimage == null)
            {
                // Found lazily from the Text's children and reused afterwards.
                titleimage = _text.GetComponentInChildren<UnityEngine.UI.Image>();
            }
            return titleimage;
        }
    }

    // Use this for initialization
    void Awake()
    {
        _text = GetComponent<Text>();
        Showing = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Showing)
        {
            //鼠标左键加快文字显示速度
            if (Input.GetMouseButtonDown(0)) {
                // A left click raises the speed from 20 to 50 characters per second until the next
                // ShowMessage.
                ShowSpeed = 50;
            }

            int current = (int) _showLength;
            _showLength += ShowSpeed * Time.deltaTime;
            int newValue = (int) _showLength;

            //_showLength过大，迭代器可能会跳过几个
            if (newValue - current > 1)
            {
                // If the length jumps from 3.0 to 5.2 in one frame, it is cut back to 4, so no
                // character is skipped.
                newValue = current + 1;
                _showLength = newValue;
            }


            
            // newValue reaches Length + 1 one step after the last character, so typing ends a
            // frame after the text is complete.
            if (newValue > _message.Length)
            {
                Showing = false;
                Invoke("_invokeCallback", _time);
            }
            else if (newValue > current)
            {
                string c = _message[newValue - 1].ToString();

                //判定是不是颜色开始
                if (c.Equals("<"))
                {
                    string temp = string.Empty;
                    // Reads up to six characters from the '<' onward.
                    for (int i = 0; i < 6 && newValue - 1 + i < _message.Length; i++)
                    {
                        temp += _message[newValue - 1 + i].ToString();
                    }

                    if (temp.Equals("<color"))
                    {
                        temp = string.Empty;
                        // Searches from the character after the '<'. The whole span up to and
                        // including the 8-character closing tag is appended at once, and the
                        // length jumps past it.
                        int endIndex = _message.IndexOf("</color>",newValue);
                        for (int i = 0; i < 6; i++)
                        {
                            temp += _message[endIndex + i].ToString();
                        }

                        c = string.Empty;
                        for (int i = newValue - 1; i < endIndex +8; i++)
                        {
                            c += _message[i].ToString();
                        }

                        _showLength = endIndex + 8;
                    }
                }
                else if (c.Equals("\\"))
                {
                    string temp = string.Empty;
                    for (int i = 0; i <= 1 && newValue - 1 + i < _message.Length; i++)
                    {
                        temp += _message[newValue - 1 + i].ToString();
                    }

                    if (temp.Equals("\\n"))
                    {
                        c = string.Empty;
                        for (int i = newValue - 1; i < newValue + 1; i++)
                        {
                            c += _message[i].ToString();
                        }

                        // The two-character escape is appended together, and the length moves past
                        // its second character.
                        _showLength = newValue + 1;
                    }
                    else if (temp.Equals("\\\\"))
                    {
                        c = string.Empty;
                        for (int i = newValue - 1; i < newValue + 2; i++)
                        {
                            c += _message[i].ToString();
                        }

                        _showLength = newValue + 2;
                    }
                }
                
                _text.text += c;
                // Converts the literal backslash-n pair just appended into a real line break.
                _text.text = _text.text.Replace("\\n", "\n");
                _text.text = _text.text.Replace("\n", "\n");
                if (Titleimage != null)
                {
                    if (!Titleimage.gameObject.activeSelf)
                    {
                        // The title image appears with the first typed character.
                        Titleimage.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void _invokeCallback()
    {
        if (_callback != null)
        {
            _callback();
        }

        if (_hideParent)
        {
            transform.parent.gameObject.SetActive(false);
        }
    }

    public void ShowMessage(string message, Action callback = null, float time = 0, float delay = 0, bool hideParent = false)
    {
        // Stops a callback still pending from a previous message.
        CancelInvoke("_invokeCallback");

        _text.text = string.Empty;
        _message = message;
        _showLength = 0;
        _callback = callback;
        _time = time;
        _hideParent = hideParent;
        ShowSpeed = 20;
        // Showing is false during delay, so nothing is typed until _startShow runs.
        Showing = false;
        Invoke("_startShow", delay);
    }

    private void _startShow()
    {
        Showing = true;
    }

    public void Hide()
    {
        if (Titleimage != null)
        {
            Titleimage.gameObject.SetActive(false);
        }
        _text.text = string.Empty;
    }
}
