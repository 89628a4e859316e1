/*
 * Lets the player split the kingdom's command points between farm, commercial, development and
 * anti-disaster work, and switch automatic cure, study and recruit on or off. Show loads the
 * shared Attorney values into the counters and toggles. While the panel is open, LateUpdate copies
 * the widget state back into that same Attorney every frame, so the model keeps up with the
 * screen. Confirm passes control to the parent DominationController's next step.
 */
using Game;
using Game.Data;
using Game.Logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AttorneyController : MonoBehaviour
{
    public Vector2 ShowPosition = new Vector2(0, 10);
    DominationController _domination;
    Attorney _attorney;
    Text _totalCommand;
    CounterController _farm;
    CounterController _commercial;
    CounterController _development;
    CounterController _antiDisaster;
    Toggle _autoCure;
    Toggle _autoStudy;
    Toggle _autoRescruit;

    void Awake()
    {
        _attorney = GameData.GetGamePlay().Attornery;
        _totalCommand = transform.Find("TotalCommand").GetComponent<Text>();
        _farm = transform.Find("Farm/Counter").GetComponent<CounterController>();
        _commercial = transform.Find("Commercial/Counter").GetComponent<CounterController>();
        _development = transform.Find("Development/Counter").GetComponent<CounterController>();
        _antiDisaster = transform.Find("AntiDisaster/Counter").GetComponent<CounterController>();
        _autoCure = transform.Find("AutoCure").GetComponent<Toggle>();
        _autoStudy = transform.Find("AutoStudy").GetComponent<Toggle>();
        _autoRescruit = transform.Find("AutoRecruit").GetComponent<Toggle>();
        transform.Find("Confirm").GetComponent<Button>().onClick.AddListener(this._confirm);
        this._domination = GetComponentInParent<DominationController>();
    }

    public void Show(City currentCity)
    {
        // The total is recomputed from the player's kingdom on each Show, before the counters are
        // filled, so LeftCommand is measured against the current total.
        _attorney.TotalCommand = KingdomLogic.GetCommandCount(GameData.GetGamePlay().PlayerKingdom);
        _totalCommand.text = _attorney.TotalCommand.ToString();
        _farm.CurrentValue = _attorney.FarmCommand;
        _commercial.CurrentValue = _attorney.CommerialCommand;
        _development.CurrentValue = _attorney.DevelopmentCommand;
        _antiDisaster.CurrentValue = _attorney.AntiDisasterCommand;
        // All four counters share one rule: an increment is allowed only while LeftCommand is
        // above zero, so together they cannot go past the total.
        _farm.OnAdd = _antiDisaster.OnAdd = _development.OnAdd = _commercial.OnAdd = () => _attorney.LeftCommand > 0;

        var hasHospital = currentCity.HasMarket(CityMarket.Hospital);
        var hasSchool = currentCity.HasMarket(CityMarket.School);
        // A saved auto flag survives only if the city has the building. For example, AutoStudy
        // true in a city without a school becomes false, and its toggle is locked.
        _attorney.AutoCure &= hasHospital;
        _attorney.AutoStudy &= hasSchool;
        _autoCure.interactable = hasHospital;
        _autoStudy.interactable = hasSchool;
        _autoCure.isOn = _attorney.AutoCure;
        _autoStudy.isOn = _attorney.AutoStudy;
        _autoRescruit.isOn = _attorney.AutoRecruit;

        GameUI.MoveIn(this.gameObject, ShowPosition, Vector2.down);
    }

    public void Hide()
    {
        GameUI.MoveOut(this.gameObject, Vector2.up);
    }

    /// <summary>
    /// This runs every frame, so counter and toggle edits reach the Attorney at once and the
    /// remaining-command label stays current.
    /// </summary>
    void LateUpdate()
    {
        _attorney.FarmCommand = _farm.CurrentValue;
        _attorney.CommerialCommand = _commercial.CurrentValue;
        _attorney.DevelopmentCommand = _development.CurrentValue;
        _attorney.AntiDisasterCommand = _antiDisaster.CurrentValue;
        _attorney.AutoCure = _autoCure.isOn;
        _attorney.AutoStudy = _autoStudy.isOn;
        _attorney.AutoRecruit = _autoRescruit.isOn;
        transform.Find("Search/Count").GetComponent<Text>().text = _attorney.LeftCommand.ToString();
    }

    void _confirm()
    {
        this._domination.NextStep();
    }
}
