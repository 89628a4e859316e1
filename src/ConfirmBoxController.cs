/*
 * Drives a confirm dialog with Yes and No buttons and an optional text input. Awake finds the
 * child buttons and input and hides the input, so NeedInput, Placeholder, MustInput and Image are
 * set after creation and before Show. Show fills the message and stores the callbacks. Either
 * button destroys the dialog and then runs its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmBoxController : MonoBehaviour
{
    private Action _yesCallback;
    private Action _noCallback;

    private GameObject _input;
    private Button _yesBtn;
    private Button _noBtn;

    public string InputText
    {
        // Reads the Text on the Input object itself; a hidden input always reads as empty.
        get { return _input.activeSelf ? _input.GetComponent<Text>().text : string.Empty; }
    }

    public bool NeedInput
    {
        set { _input.SetActive(value); }
    }

    public string Placeholder
    {
        set
        {
            transform.Find("Input/Placeholder").GetComponent<Text>().text = value;
            // Turns each two-character backslash-n sequence into a real line break.
            transform.Find("Input/Placeholder").GetComponent<Text>().text = transform.Find("Input/Placeholder").GetComponent<Text>().text.Replace("\\n", "\n");
        }
    }

    public bool MustInput { set; get; }

    public Sprite Image { set; get; }

    // Use this for initialization
    void Awake()
    {
        _yesBtn = transform.Find("Yes").GetComponent<Button>();
        _noBtn = transform.Find("No").GetComponent<Button>();
        _yesBtn.onClick.AddListener(_yes);
        _noBtn.onClick.AddListener(_no);

        _input = transform.Find("Input").gameObject;
        NeedInput = false;
    }

    // Update is called once per frame
    void Update()
    {
        // When MustInput is set and the input is visible, Yes stays disabled until the text is
        // non-empty.
        if (MustInput && _input.activeSelf)
        {
            _yesBtn.interactable = !string.IsNullOrEmpty(InputText);
        }
        else
        {
            _yesBtn.interactable = true;
        }
    }


    public void Show(string message, Action yesCallback, bool hideCancel, Action noCallback = null)
    {
        transform.Find("Message").GetComponent<Text>().text = message;
        transform.Find("Message").GetComponent<Text>().text = transform.Find("Message").GetComponent<Text>().text.Replace("\\n", "\n");

        if (Image != null)
        {
            // Image only takes effect if it is set before Show is called.
            transform.Find("Image").GetComponent<Image>().sprite = Image;
        }

        _yesCallback = yesCallback;
        _noCallback = noCallback;

        iTweenHelper.ScaleFrom(gameObject, new Vector3(0.5f, 0.5f, 1f), 0.6f, 0f, false, iTween.EaseType.easeOutCubic);
        GameUI.PlaySound(gameObject, "Common/ButtonEnter");

        if (hideCancel)
        {
            _noBtn.gameObject.SetActive(false);
            // With Cancel hidden, Yes is moved to x = 0 so it sits centred.
            _yesBtn.transform.localPosition = new Vector3(0, _yesBtn.transform.localPosition.y, _yesBtn.transform.localPosition.z);
        }
    }

    private void _yes()
    {
        // Unity defers the destruction to the end of the frame, so the callback can still read
        // InputText.
        DestroyObject(gameObject);
        if (_yesCallback != null)
        {
            _yesCallback();
        }
    }

    private void _no()
    {
        DestroyObject(gameObject);
        if (_noCallback != null)
        {
            _noCallback();
        }
    }
}
