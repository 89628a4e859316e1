/*
 * Drives one city button on the map. It repaints the button in its owner's colour whenever the
 * city's kingdom changes, blinks the button while the city is selectable or selected, and in debug
 * mode shows the city's force score, gold and food.
 */
using Game.Data;
using Game.Info;
using UnityEngine;
using UnityEngine.UI;
using Game;

public class CityController : MonoBehaviour
{
    bool _isSelectable;
    bool _isSelected;
    public Image ImgFlag;
    public Text TxtName;
    public City City { get; set; }
    /// <summary>
    /// Setting either flag starts or stops the blink through refreshBling.
    /// </summary>
    public bool IsSelectable
    {
        get { return this._isSelectable; }
        set
        {
            this._isSelectable = value;
            this.refreshBling();
        }
    }
    public bool IsSelected
    {
        get { return this._isSelected; }
        set
        {
            this._isSelected = value;
            this.refreshBling();
        }
    }
    private Sprite[] _flags;
    private Sprite _empty;
    private float _flagAnimationSpeed = 6;
    private float _flagAnimation;
    private const int _flagAnimationNum = 4;
    private int _flagKingdomNum;

    public void Awake()
    {
        this.IsSelectable = false;
    }
    /// <summary>
    /// Holds the kingdom id last drawn. Starting at -1 makes the first Update after City is set
    /// repaint the button, unless KingdomId is -1.
    /// </summary>
    private short kingdomId = -1;
    private void Update()
    {
        if (this.City != null && this.City.KingdomId != kingdomId)
        {
            refreshCity();
        }
    }

    public void LateUpdate()
    {
        this.transform.Find("txtScore").gameObject.SetActive(GameInstance.DebugMode);
        if (GameInstance.DebugMode)
        {
            this.transform.Find("txtScore").GetComponent<Text>().text = string.Format("<color=black>{0}</color>/<color=black>{1}</color>:<color=black>{2}</color>", City.ForceScore, City.Gold, City.Food);
        }
    }
    float _checkTimer;
    const float CHECK_TIME = 1.5f;
    public void refreshCity()
    {
        if (this.City != null)
        {
            this.gameObject.GetComponent<Image>().sprite = GameUI.GetCityImage(City.GetKingdomColor(), "middle");
            // The name is white on kingdom 1's buttons and black on all others.
            this.TxtName.color = City.KingdomId == 1 ? Color.white : Color.black;
            this.ImgFlag.gameObject.SetActive(false);
            kingdomId = this.City.KingdomId;
        }
    }

    private void refreshBling()
    {
        // Blinks while either flag is set, and stops only when both are clear.
        if (this._isSelectable || this._isSelected)
        {
            this.StartBling();
        }
        else
        {
            this.StopBling();
        }
    }

    public void StartBling()
    {
        // Stops any running tween first, so a repeated call begins a fresh fade.
        this.StopBling();
        iTweenHelper.FadeTo(this.gameObject, 0, 0.2f, 0, true, false);
    }

    public void StopBling()
    {
        iTweenHelper.StopiTween(this.gameObject);
        // Resetting the colour to white brings alpha back to full after a fade.
        gameObject.GetComponent<Image>().color = Color.white;
    }
}
