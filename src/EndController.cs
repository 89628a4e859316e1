/*
 * Scrolls end-credit text up to a computed stop position at 90 units per second, then fades to
 * Title three seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndController : MonoBehaviour {
	private Transform _scrollView;
	private float _scrollSpeed = 90f;
	private RectTransform _text;
	private Vector2 _bottomPostion;
	
	private bool showing;
	
	void Awake() {
		_scrollView = transform.Find("ScrollView");
		_text = _scrollView.GetComponent<ScrollRect>().content;
		// The stop y is half the content height minus the view height: a 2000-high text in a
		// 600-high view stops at y 400.
		_bottomPostion = new Vector2(_text.localPosition.x, _text.sizeDelta.y / 2f - _scrollView.GetComponent<RectTransform>().sizeDelta.y);
		showing = true;
	}
	
	// Use this for initialization
	void Start () {
		GetComponent<AudioSource>().PlayDelayed(1f);
	}
	
	void Update() {
		if(!showing) return;
		
		if(_text.localPosition.y >= _bottomPostion.y) {
			showing = false;
			Invoke("Restart", 3f);
			return;
		}
		
		_text.localPosition = Vector2.MoveTowards(_text.localPosition, _bottomPostion, Time.deltaTime * _scrollSpeed);
	}
	
	public void Restart() {
		GameUI.FadeOut("Title");
	}
}
