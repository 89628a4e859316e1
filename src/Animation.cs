using UnityEngine;
using UnityEngine.UI;

public class Animation : MonoBehaviour {
	//the frame array that contain the number of the frames u need to use for this animating object
	public Sprite[] frames;
	//the _index of the current frame
	private int _index;
	//a Boolean that determine if this object will active or not, true-animate, false-none
	private bool _animating;

	public float FramesPerSecond = 10.0f;
	
	public void Awake() {
		_index = 0;
		_animating = false;
	}
    // Use this for initialization
    void Start () {
        
	}
    
    // Update is called once per frame
    void Update () {
	    if (_animating && frames != null)
        {
            // return how many seconds has elapsed since the _startup
            int index = (int)(Time.time * FramesPerSecond) % frames.Length;
            if (_index != index)
            {
                _index = index;//update the current frame's _index
                //synch the new frame's full details to the image
                this.transform.GetComponent<UnityEngine.UI.Image>().sprite = frames[_index];
            }
        }
	}

	/// <summary>
	/// Disabling stops the animation, so re-enabling with SetActive alone won't animate; Show must
	/// be called.
	/// </summary>
	public void OnDisable() {
		_animating = false;
	}

	public void Show() {
        this.gameObject.SetActive(true);
		_index = 0;
		_animating = true;
	}

	public void Hide() {
		_animating = false;
		this.gameObject.SetActive(false);
	}
}
