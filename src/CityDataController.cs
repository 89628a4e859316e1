/*
 * Fills a slide-in panel with one city's figures: name, king, leader and portrait, commerce, farm,
 * anti-disaster, rule, population, general count, total army, gold, food and the length of
 * CoreMethod.GetCitySearchGeneral's result. Awake finds every text by child name, and Start
 * records the panel's resting position. Show refreshes the data and slides the panel back to that
 * position, and Hide slides it out to the left.
 */
using Game.Core;
using Game.Data;
using UnityEngine;
using UnityEngine.UI;

public class CityDataController : MonoBehaviour
{
    public Vector2 ShowPosition = new Vector2(-250, 58);
    Vector2 OriginalPosition { get; set; }

    City _displayCity;
    Text _txtCityName;
    Text _txtKing;
    Text _txtLeader;
    Text _txtCommence;
    Text _txtFarm;
    Text _txtAntiDisaster;
    Text _txtRule;
    Text _txtPopulation;
    Text _txtGenerals;
    Text _txtArmy;
    Text _txtGold;
    Text _txtFood;
    Text _txtLoseGenerals;
    Image _imgLeaderFace;

    void Awake()
    {
        this._txtCityName = this.transform.Find("txtCityName").GetComponent<Text>();
        this._txtKing = this.transform.Find("txtKing").GetComponent<Text>();
        this._txtLeader = this.transform.Find("txtLeader").GetComponent<Text>();
        this._txtCommence = this.transform.Find("txtCommence").GetComponent<Text>();
        this._txtFarm = this.transform.Find("txtFarm").GetComponent<Text>();
        this._txtAntiDisaster = this.transform.Find("txtAntiDisaster").GetComponent<Text>();
        this._txtRule = this.transform.Find("txtRule").GetComponent<Text>();
        this._txtPopulation = this.transform.Find("txtPopulation").GetComponent<Text>();
        this._txtGenerals = this.transform.Find("txtGenerals").GetComponent<Text>();
        this._txtArmy = this.transform.Find("txtArmy").GetComponent<Text>();
        this._txtGold = this.transform.Find("txtGold").GetComponent<Text>();
        this._txtFood = this.transform.Find("txtFood").GetComponent<Text>();
        this._txtLoseGenerals = this.transform.Find("txtLoseGenerals").GetComponent<Text>();
        this._imgLeaderFace = this.transform.Find("imgLeaderFace").GetComponent<Image>();
    }

    void Start()
    {
        // Recorded in Start, so Show returns the panel to the spot it held in the scene.
        OriginalPosition = transform.localPosition;
    }

    void Update()
    {
    }

    public void Show(City city)
    {
        this._displayCity = city;

        // The data is written before the slide begins, so the panel enters showing the new city
        // rather than the one before.
        this._displayCityData();

        GameUI.MoveIn(gameObject, OriginalPosition, Vector2.right);
    }

    public void Hide()
    {
        GameUI.MoveOut(gameObject, Vector2.left);
    }

    void _displayCityData()
    {
        var kingdom = this._displayCity.GetKingdom();
        General[] generals = this._displayCity.GetGenerals();
        var leader = this._displayCity.GetLeader();
        // Army is the sum over the city's generals. For example, generals with 300 and 450 give
        // 750, and a city with no generals shows 0.
        int army = 0;
        foreach (var g in generals)
        {
            army += g.Army;
        }

        this._txtCityName.text = this._displayCity.Name;
        // A city without a kingdom or leader shows empty text here. A missing leader also shows
        // the Common/Empty sprite as the portrait.
        this._txtKing.text = kingdom != null ? kingdom.GetKing().Name : string.Empty;
        this._txtLeader.text = leader != null ? leader.Name : string.Empty;
        this._txtCommence.text = this._displayCity.Commerce.ToString();
        this._txtFarm.text = this._displayCity.Farm.ToString();
        this._txtAntiDisaster.text = this.formatCityProperty(this._displayCity.AntiDisaster);
        this._txtRule.text = this.formatCityProperty(this._displayCity.Rule);
        this._txtPopulation.text = this._displayCity.Population.ToString();
        this._txtGenerals.text = generals.Length.ToString();
        this._txtArmy.text = army.ToString();
        this._txtGold.text = this._displayCity.Gold.ToString();
        this._txtFood.text = this._displayCity.Food.ToString();
        this._txtLoseGenerals.text = CoreMethod.GetCitySearchGeneral(this._displayCity).Length.ToString();
        this._imgLeaderFace.sprite = leader != null ? GameUI.GetGeneralImage(leader) : AlleriaUnity.Load<Sprite>("Common/Empty");
    }

    /// <summary>
    /// Wraps the number in a black colour tag for rich-text display.
    /// </summary>
    string formatCityProperty(int property)
    {
        return string.Format("<color=black>{0}</color>", property);
    }
}
