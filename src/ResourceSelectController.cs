/*
 * Shows one to three integer sliders for how much army, food, gold or treasure a command will use.
 * The command's CurrentStep decides which sliders appear and in what order. ConfirmSelect reads
 * them back by index into the DominationController's TargetCommand, then calls NextStep. Both show
 * methods return early while the panel is active, so a repeat call creates no duplicate sliders.
 * Hide destroys the sliders and slides the panel out.
 */
using UnityEngine;
using Game.Data;
using Game.Logic;
using UnityEngine.UI;
using Game;
using System.Linq;

public class ResourceSelectController : MonoBehaviour
{
    public Vector2 ShowPosition = new Vector2(80, 32);
    Vector2 OriginalPosition;

    Text _description;

    /// <summary>
    /// The command passed to the show methods. ConfirmSelect reads its step but writes the values
    /// to _domination.TargetCommand.
    /// </summary>
    Command _currentCommand;

    /// <summary>
    /// Slider order matches ConfirmSelect: index 0 is gold and index 1 is food for the two- and
    /// three-slider steps, and index 2 is treasure.
    /// </summary>
    private GameObject[] _scrollerBars;
    DominationController _domination;

    public void Awake()
    {
        _domination = GetComponentInParent<DominationController>();
        _description = GetComponentInChildren<Text>();
    }

    void Start()
    {
        OriginalPosition = transform.localPosition;
    }

    public void ShowForRecruitment(Command command)
    {
        if (gameObject.activeSelf)
        {
            return;
        }
        _currentCommand = command;

        General[] gs = _currentCommand.CurrentCity.GetGenerals();
        // Free army capacity across the city's generals. For example, with a per-general maximum
        // of 1000, generals holding 400, 900 and 1000 leave 700 free, and 200 reserves reduce it
        // to 500.
        var armyTotalGeneral = gs.Length * GameParams.GENERAL_MAX_ARMY - gs.Sum(g => g.Army);
        var armyTotal = armyTotalGeneral - _currentCommand.CurrentCity.Redif;
        _description.text = string.Format(GameData.GetText(10325), command.NeedArmy);      // 选择需要征兵的数量（募兵最大数量一般为{0}）
        // A positive remainder adds the capacity to the text; zero or less adds the stop notice
        // instead.
        if (armyTotal > 0)
        {
            _description.text += string.Format(GameData.GetText(10326), armyTotal);         // 考虑到预备兵的数量（{0}），募兵实际数量将会随之递减
        }
        else
        {
            _description.text += GameData.GetText(10327);       // 提醒已停止征兵，预备兵的数量已达最大
        }

        _scrollerBars = new GameObject[1];
        // The slider's maximum is the command's NeedArmy and its step is the unit amount.
        // ConfirmSelect stores the value only when the command's step is SelectRecruiment.
        _addResourceSlider(new Vector3(0, 60), 0, GameData.GetText(10328), command.NeedArmy, GameParams.GENERAL_UNIT_AMOUNT);  // 兵力

        GameUI.MoveIn(gameObject, OriginalPosition, Vector2.left);
    }

    public void ShowForResource(Command command)
    {
        if (gameObject.activeSelf)
        {
            return;
        }

        _currentCommand = command;

        // The steps are tested independently and at most one matches. If none of the five matches,
        // no slider is created and the description is unchanged.
        if (_currentCommand.CurrentStep == CommandStep.SelectFood)
        {
            _description.text = string.Format(GameData.GetText(10329), command.Order.Name);      // 请选择用于{0}的粮食数量
            _scrollerBars = new GameObject[1];
            _addResourceSlider(new Vector3(0, 60), 0, GameData.GetText(10330), command.CurrentCity.Food, 10);      // 粮食
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectGold)
        {
            _description.text = string.Format(GameData.GetText(10331), command.Order.Name);      // 请选择用于{0}的金钱数量
            _scrollerBars = new GameObject[1];
            // For this order id, the gold slider is capped at the smaller of the city's gold and
            // the award limit; for other orders it goes up to all the city's gold.
            int value = command.Order.Id == 27 ? GameMath.Min(command.CurrentCity.Gold, GameParams.GENERAL_AWARD_MAX_GOLD) : command.CurrentCity.Gold;    // 灾后政令包含了特殊情况
            _addResourceSlider(new Vector3(0, 60), 0, GameData.GetText(10332), value, 10);          // 金钱
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectTreasure)
        {
            _description.text = string.Format(GameData.GetText(10333), command.Order.Name); // 请选择用于{0}的宝物数量
            _scrollerBars = new GameObject[1];
            int value = command.Order.Id == 28 ? GameMath.Min(command.CurrentCity.Treasure, GameParams.GENERAL_AWARD_MAX_TREASURE) : command.CurrentCity.Treasure;    // 外交政令包含了特殊情况
            _addResourceSlider(new Vector3(0, 60), 0, GameData.GetText(10334), value, 1);           // 宝物
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectGoldFood)
        {
            _description.text = string.Format(GameData.GetText(10335), command.Order.Name); // 请选择用于{0}的金钱和粮食数量
            // Two sliders stacked 50 units apart, with gold at index 0 and food at index 1.
            _scrollerBars = new GameObject[2];
            _addResourceSlider(new Vector3(0, 35), 0, GameData.GetText(10332), command.CurrentCity.Gold, 10);   // 金钱
            _addResourceSlider(new Vector3(0, 85), 1, GameData.GetText(10330), command.CurrentCity.Food, 10);   // 粮食
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectGoldFoodTreasure)
        {
            _description.text = string.Format(GameData.GetText(10336), command.Order.Name); // 请选择用于{0}的金钱、粮食和宝物数量
            _scrollerBars = new GameObject[3];
            _addResourceSlider(new Vector3(0, 5), 0, GameData.GetText(10332), command.CurrentCity.Gold, 10);   // 金钱
            _addResourceSlider(new Vector3(0, 50), 1, GameData.GetText(10330), command.CurrentCity.Food, 10);  // 粮食
            _addResourceSlider(new Vector3(0, 95), 2, GameData.GetText(10334), command.CurrentCity.Treasure, 1);        // 宝物
        }

        GameUI.MoveIn(gameObject, OriginalPosition, Vector2.left);
    }

    void _addResourceSlider(Vector3 positon, int index, string name, int max, int step)
    {
        GameObject go = AlleriaUnity.Instantiate<GameObject>("Main/objResourceSelect", transform, positon, true);
        // Every slider starts at 0 with the given maximum and step.
        go.GetComponent<ResourceSelect>().ShowResourceSelect(name, max, step, 0);
        _scrollerBars[index] = go;
    }

    int _getSliderValueByIndex(int index)
    {
        // The value comes from the SliderBar on the "sliderInt" child of the slider prefab.
        return _scrollerBars[index].transform.Find("sliderInt").GetComponent<SliderBar>().CurrentValue;
    }

    public void ConfirmSelect()
    {
        if (_currentCommand.CurrentStep == CommandStep.SelectRecruiment)
        {
            _domination.TargetCommand.NeedArmy = _getSliderValueByIndex(0);
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectFood)
        {
            _domination.TargetCommand.NeedFood = _getSliderValueByIndex(0);
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectGold)
        {
            _domination.TargetCommand.NeedGold = _getSliderValueByIndex(0);
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectTreasure)
        {
            _domination.TargetCommand.NeedTreasure = _getSliderValueByIndex(0);
        }

        // Gold and food use the same indices in the two- and three-slider steps, so this branch
        // serves both, and treasure is added below for the three-slider step.
        if (_currentCommand.CurrentStep == CommandStep.SelectGoldFood || _currentCommand.CurrentStep == CommandStep.SelectGoldFoodTreasure)
        {
            _domination.TargetCommand.NeedGold = _getSliderValueByIndex(0);
            _domination.TargetCommand.NeedFood = _getSliderValueByIndex(1);
        }

        if (_currentCommand.CurrentStep == CommandStep.SelectGoldFoodTreasure)
        {
            _domination.TargetCommand.NeedTreasure = _getSliderValueByIndex(2);
        }

        // The values are written before NextStep so the next step sees the chosen amounts.
        _domination.NextStep();
    }

    public void Hide()
    {
        // Destroys the sliders of the last show before sliding the panel out to the right.
        if (_scrollerBars != null)
        {
            foreach (GameObject go in _scrollerBars)
            {
                DestroyObject(go);
            }
        }

        GameUI.MoveOut(this.gameObject, Vector2.right, true);
    }
}
