/*
 * Fills one kingdom row with its name, city count and a colour-based image, and reports clicks
 * through OnSelected; a null Kingdom shows a placeholder row with an unknown city count. Setting
 * Selected makes the row's Button non-interactable, so the chosen row can't be clicked again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Game;
using Game.Data;
using Game.Logic;
using System.Linq;

public class KingdomController : MonoBehaviour {
	public Kingdom Kingdom;

	private float _flagAnimationSpeed = 8;
	private int _flagAnimationNum = 4;
	private bool _selected;

	private Sprite[] _flags;
	private Text[] _textNames;
	private Image _imgFlag;
	int maxKingdomId;
	private float _flagAnimation;
	private int _flagKingdomNum;
	public Action<Kingdom> OnSelected;

	public bool Selected { 
		get {
			return _selected;
		}
		set {
			_selected = value;
			gameObject.GetComponent<Button> ().interactable = !_selected;
		}
	}

	void Start() {
		_flags = AlleriaUnity.LoadAll<Sprite>("Scenario/KingdomFlags");
		// Integer division into groups of _flagAnimationNum frames; for example, 40 sprites gives
		// 10.
		_flagKingdomNum = _flags.Length / _flagAnimationNum;
		_textNames = GetComponentsInChildren<Text>();
		_imgFlag = transform.Find("imgFlag").GetComponent<Image>();
		// One more than the highest kingdom Id.
		maxKingdomId = GameData.GetAllKingdoms().Max(k => k.Id) + 1;
		if (Kingdom != null) {
			transform.Find ("txtName").GetComponent<Text> ().text = Kingdom.Name;
			transform.Find ("txtCityNum").GetComponent<Text> ().text = "X" + Kingdom.GetCities ().Length;
			_imgFlag.sprite = GameUI.GetCityImage(Kingdom.KingColor,string.Empty);
		}  else {
			transform.Find ("txtName").GetComponent<Text> ().text = GameData.GetText(10341);
			transform.Find ("txtCityNum").GetComponent<Text> ().text = "X?";
			_imgFlag.sprite = GameUI.GetCityImage(0,string.Empty);
		}
	}
	void Update() {
	}

	/// <summary>
	/// The listener receives Kingdom as it is, which may be null for the placeholder row.
	/// </summary>
	public void SelectKingdom() {
		_flagAnimation = 0;
		if (OnSelected != null) {
			OnSelected(Kingdom);
		}
	}
}
