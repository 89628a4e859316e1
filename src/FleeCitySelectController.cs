/*
 * Lets a retreating army pick a city to flee to. The choice goes back through a callback given to
 * Show. Show rebuilds one button per allowed neighbor city, and the city id is encoded in each
 * button's name. A click then parses that id, hides the panel, and passes the city to the
 * callback. A battle-finished flag picks a second layout and a fixed placement.
 */
using UnityEngine;
using Game.Logic;
using System;
using Game.Data;
using System.Linq;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using Game;
using UnityEngine.UI;

public class FleeCitySelectController : MonoBehaviour
{
    /// <summary>
    /// Two layouts: the normal one, and the one used when the battle has finished. Each has a
    /// first-button position and a column/row step.
    /// </summary>
    public Vector2 DisplayPositioin, PntervalPos,BattleFinishDisplayPositioin, BattleFinishPntervalPos;
    public Image BgImage;

    private GameObject[] _btnFleetCities;
    /// <summary>
    /// Set on each Show and called exactly once per selection, or with null when no city is
    /// available.
    /// </summary>
    private Action<City> _callback;

    private const string FLEE_CITY_NAME = "btnFleeCity";

    void Awake()
    {
        Hide();
    }

    public void Show(BattleArmy army, Action<City> callback, bool BattleFinish)
    {
        var displayPostion = BattleFinish ? BattleFinishDisplayPositioin : DisplayPositioin;
        var pntervalPos = BattleFinish ? BattleFinishPntervalPos : PntervalPos;

        _callback = callback;

        //先销毁当前已经存在的目标城市按钮
        for (int idx = 0; _btnFleetCities != null && idx < _btnFleetCities.Length; idx++)
        {
            UnityEngine.Object.DestroyObject(_btnFleetCities[idx]);
        }

        // 战斗内的目标城市
        Battle battle = BattleLogic.CurrentBattle;
        var fromCity = army.General.GetCity();
        // Allowed cities are neighbors of the battle's target city that are either unowned
        // (KingdomId 0) or owned by the kingdom of the fleeing general's city.
        City[] fleeCities = battle.TargetCity.GetConnectedCities().Where(c => c.KingdomId == 0 || c.KingdomId == fromCity.KingdomId).ToArray();

        if (fleeCities.Length == 0)
        {
            // With no allowed city, the callback gets null at once and the panel is not shown.
            _callback(null);
            return;
        }

        //把战斗中的目标城市显示出来
        _btnFleetCities = new GameObject[fleeCities.Length];
        for (int idx = 0; idx < fleeCities.Length; idx++)
        {
            City fleeCity = fleeCities[idx];

            // Buttons fill a two-column grid: index 1 is at (x, 0), index 2 at (0, y), index 3 at
            // (x, y), all offset from the first position.
            Vector2 v = idx == 0 ? displayPostion : displayPostion + new Vector2(idx % 2 * pntervalPos.x, idx / 2 * pntervalPos.y);
            GameObject btnGameObject = AlleriaUnity.Instantiate<GameObject>("Battle/btnFleeCity", transform, v);
            // The city id in the name is parsed back in _selectFleetCity, so the prefix must match
            // FLEE_CITY_NAME.
            btnGameObject.name = FLEE_CITY_NAME + fleeCity.Id;
            // Cities of the army's own kingdom are shown in black.
            btnGameObject.transform.Find("txtCityName").GetComponent<Text>().text = fleeCity.KingdomId == fromCity.KingdomId ? "<color=black>" + fleeCity.Name + "</color>" : fleeCity.Name;
            btnGameObject.transform.Find("hero").GetComponent<Text>().text = GameData.GetText(10230) + fleeCity.TopGenerals.Length;

            btnGameObject.GetComponent<Button>().onClick.AddListener(_selectFleetCity);
            _btnFleetCities[idx] = btnGameObject;
        }

        if (BattleFinish)
        {
            gameObject.transform.localPosition = new Vector3(0, -92, 0);
        }
        else
        {
            GameUI.MoveIn(gameObject, new Vector2(0, 100), Vector2.up);
          
        }

        // The background is shown only in the in-battle layout.
        BgImage.gameObject.SetActive(!BattleFinish);
    }

    internal void Hide()
    {
        GameUI.MoveOut(gameObject, Vector2.down, true);
    }

    private void _selectFleetCity()
    {
        GameObject go = EventSystem.current.currentSelectedGameObject;
        short cityId = short.Parse(go.name.Substring(FLEE_CITY_NAME.Length));

        Hide();
        _callback(GameData.GetCityById(cityId));
    }
}
