/*
 * Builds the kingdom selection screen. It places city markers on the map by scaling each city's
 * map-texture coordinates to the mask size, creates one KingdomController button per kingdom, and
 * shows the selected kingdom's details. A button click reaches _selectKingdom through OnSelected,
 * which marks only the matching button as selected and refills the king's stats and the city
 * highlights. StartGame starts play with the selection only while the game has no player kingdom.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game;
using Game.Data;
using Game.Logic;

public class Select : MonoBehaviour {
	public Sprite[] Difficulty;
	private GamePlay _gamePlay;
	private const string CITY_PREFIX = "SmallCity";
	private City[] _cities;
	private GameObject[] _cityImages;
	private Kingdom _selectedKingom;
	private Sprite _randomHead;
	private GameObject[] _kingdomButtoms;

	public Kingdom SelectedKingdom {
		get {
			return _selectedKingom;
		}

		set {
			_selectedKingom = value;
		}
	}

	void Start () {
		_cities = GameData.GetAllCities ();
		_gamePlay = GameData.GetGamePlay ();
		_randomHead = AlleriaUnity.Load<Sprite>("Select/RandomHead");
		// The order matters: _cityImages must exist before _loadAllKingdomButtons preselects a
		// kingdom, because _fillSelectedKingdom walks those images.
		_showAllCities ();
		_loadAllKingdomButtons ();
		ShowIosMap ();

		transform.Find ("txtStartYear").GetComponent<Text>().text = _gamePlay.Year + GameData.GetText(10319);
		transform.Find ("txtScenarioName").GetComponent<Text>().text = _gamePlay.ScenarioName + GameData.GetText(10342);

		GameUI.FadeIn ();
		ChangeIamge.Instance.ChangeCanvasImage ();
	}

	private void _loadAllKingdomButtons() {
		List<Kingdom> kingdoms = new List<Kingdom>(GameData.GetAllKingdoms());
		_kingdomButtoms = new GameObject[kingdoms.Count];
		RectTransform scrollContent = transform.Find ("Scroll View").GetComponent<ScrollRect>().content;
		for (int i = 0; i < kingdoms.Count; i++) {
			// Rows are stacked 30 units apart: i=0 sits at y 160 and i=2 at y 100.
			GameObject goKingdom = AlleriaUnity.Instantiate<GameObject> ("Select/btnKingdomSelect",scrollContent.transform,new Vector3 (-240, 160 - i * 30));
			KingdomController uiKingdom = goKingdom.transform.GetComponent<KingdomController> ();
			uiKingdom.Kingdom = kingdoms [i];
			uiKingdom.OnSelected = _selectKingdom;
			_kingdomButtoms [i] = goKingdom;
		}
		// Preselects the first kingdom, which requires at least one kingdom to exist.
		_selectKingdom (kingdoms[0]);
	}
	private void _selectKingdom(Kingdom kingdom) {
		SelectedKingdom = kingdom;
		foreach (GameObject go in _kingdomButtoms) {
			KingdomController uiKingdom = go.transform.GetComponent<KingdomController> ();
			// Compares by reference; the matching button becomes non-interactable and every other
			// button is re-enabled.
			uiKingdom.Selected = uiKingdom.Kingdom == SelectedKingdom;
		}
		_fillSelectedKingdom();
	}
	private void _showAllCities() {
		Transform mask = transform.Find ("MapMask");
		Transform map = mask.Find ("Map");

		Vector2 sizeMask = mask.GetComponent<RectTransform>().sizeDelta;
		Vector2 sizeMap = map.GetComponent<Image>().sprite.textureRect.size;
		_cityImages = new GameObject[_cities.Length];
		for (int i = 0; i < _cities.Length; i++) {
			City city = _cities [i];
			// Scales from map texture to mask; for example, a city at X 500 on a 1000-wide texture
			// inside a 400-wide mask lands at x 200.
			Vector2 position = new Vector2 (city.MapPosition.X * sizeMask.x / sizeMap.x, city.MapPosition.Y * sizeMask.y/ sizeMap.y);
			GameObject cityImage = AlleriaUnity.Instantiate<GameObject>("Select/imgCity",mask,position);
			// The name carries the city Id after the prefix, and _fillSelectedKingdom parses it
			// back from there.
			cityImage.name = CITY_PREFIX + city.Id;
			cityImage.transform.Find ("txtName").GetComponent<Text>().text = city.Name;
			cityImage.GetComponent<Image>().sprite = GameUI.GetCityImage(city.GetKingdomColor(),"small");
			_cityImages [i] = cityImage;
		}
	}

	/// <summary>
	/// Only IOS_CHECK swaps the map sprite. This runs after the cities are placed, so their
	/// positions use the original sprite's size.
	/// </summary>
	private void ShowIosMap()
	{
		switch((LoginImageType) GameData.entryResult.loginkv)
		{

		case (LoginImageType.IOS_CHECK):
			Transform mask = transform.Find ("MapMask");
			Transform map = mask.Find ("Map");
			Image mapimage = map.GetComponent<Image>();
			Sprite runicSprite = AlleriaUnity.Load<Sprite>("Main/IOS_WorldMap1");
			mapimage.sprite = runicSprite;

			break;
		}
	}

	private void _fillSelectedKingdom() {
		//set king's info
		if (SelectedKingdom != null) {
			General king = SelectedKingdom.GetKing ();
			transform.Find ("imgKingHead").GetComponent<Image> ().sprite = GameUI.GetGeneralImage (king);
			transform.Find ("txtKingName").GetComponent<Text> ().text = king.Name;
			transform.Find ("txtKingForce").GetComponent<Text> ().text = king.Force.ToString ();
			transform.Find ("txtKingIntelligence").GetComponent<Text> ().text = king.Intelligence.ToString ();
			transform.Find ("txtKingMorality").GetComponent<Text> ().text = king.Morality.ToString ();
			transform.Find ("txtCityNum").GetComponent<Text> ().text = _selectedKingom.GetCities ().Length.ToString ();
			transform.Find ("txtGeneralNum").GetComponent<Text> ().text = _selectedKingom.GetGenerals ().Length.ToString ();
			transform.Find ("txtKingStamina").GetComponent<Text> ().text = king.Stamina.ToString();
			transform.Find ("palDifficulty").GetComponent<DifficultyStar>().StartCount = _selectedKingom.Difficulty;
			// Cities owned by the selected kingdom are drawn at double scale with a fade, and all
			// other cities are reset to scale 1 and plain white.
			foreach (GameObject ui in _cityImages) {
				// Renaming a marker so its suffix is no longer a number would make short.Parse
				// throw here.
				short cityId = short.Parse (ui.name.Substring (CITY_PREFIX.Length));
				City city = GameData.GetCityById (cityId);
				if (_selectedKingom.HasCity (city)) {
					ui.transform.localScale = new Vector3 (2, 2, 1);
					iTweenHelper.StopiTween (ui);
					ui.GetComponent<Image>().color = Color.white;
					iTweenHelper.FadeTo(ui,0,0.2f,0,true,true);
				} else {
					ui.transform.localScale = new Vector3 (1, 1, 1);
					iTweenHelper.StopiTween (ui);
					ui.GetComponent<Image>().color = Color.white;
				}
			}
		}  else {
			// A null selection shows placeholders, with fixed values of 1 city, 3 generals and 5
			// difficulty stars.
			transform.Find ("imgKingHead").GetComponent<Image> ().sprite = _randomHead;
			transform.Find ("txtKingName").GetComponent<Text> ().text = GameData.GetText(10343);
			transform.Find ("txtKingForce").GetComponent<Text> ().text = "?";
			transform.Find ("txtKingIntelligence").GetComponent<Text> ().text = "?";
			transform.Find ("txtKingMorality").GetComponent<Text> ().text = "?";
			transform.Find ("txtCityNum").GetComponent<Text> ().text = "1";
			transform.Find ("txtGeneralNum").GetComponent<Text> ().text = "3";
			transform.Find ("txtKingStamina").GetComponent<Text> ().text = "?";
			transform.Find ("palDifficulty").GetComponent<DifficultyStar>().StartCount = 5;
			foreach (GameObject ui in _cityImages) {
				ui.transform.localScale = new Vector3 (1, 1, 1);
				iTweenHelper.StopiTween (ui);
				ui.GetComponent<Image>().color = Color.white;
			}
		}
	}

	/// <summary>
	/// Once PlayerKingdom is set, further calls do nothing, so the game cannot be started twice.
	/// </summary>
	public void StartGame() {
		if (_gamePlay.PlayerKingdom == null) {
			GamePlayLogic.StartGame (_gamePlay, SelectedKingdom);
			GameUI.FadeOut ("Main");
		}
	}
	
	public void BackToTitle() {
		GameUI.FadeOut("Title");
	}

}
