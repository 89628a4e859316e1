/*
 * Drives the battle message strip: a text line plus a portrait and stat panel for one army's
 * general. Awake looks up the child widgets by name and hides both extra info texts.
 * ShowGeneralMessage stores the army, and from then on LateUpdate rewrites the portrait and every
 * stat field each frame. ShowOnlyMessage passes text to the MessageController without touching the
 * stored army, so the panel keeps showing the last general given.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Game;
using Game.Data;
using Game.Logic;
using Game.Core;

public class BattleMessageController : MonoBehaviour
{
    private Image _imgGeneral;
    private Text _txtGeneralInfo;
    private Text _txtGeneralInfo2;

    private MessageController _messageController;

    /// <summary>
    /// Null until ShowGeneralMessage first runs; LateUpdate leaves the panel untouched while it is
    /// null.
    /// </summary>
    private BattleArmy _currentArmy;

    public BattleHeroInfoPanel BattleHeroInfo;
    public Text HeroName;

    private RectTransform _messageControllerRectTransform;

    void Awake()
    {
        _imgGeneral = transform.Find("imgGeneral").GetComponent<Image>();
        _txtGeneralInfo = transform.Find("txtGeneralInfo").GetComponent<Text>();
        _txtGeneralInfo2 = transform.Find("txtGeneralInfo2").GetComponent<Text>();
        _messageController = transform.Find("txtMessage").GetComponent<MessageController>();

        if (_txtGeneralInfo != null)
        {
            _txtGeneralInfo.gameObject.SetActive(false);
        }

        if (_txtGeneralInfo2 != null)
        {
            _txtGeneralInfo2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshing every frame keeps stamina, troops and gear current after the stored army changes
    /// during the battle, with no change event needed.
    /// </summary>
    void LateUpdate()
    {
        if (_currentArmy != null)
        {
            General general = _currentArmy.General;
            _imgGeneral.sprite = GameUI.GetGeneralImage(general);
            HeroName.text = general.Name;

            BattleHeroInfo.HeroNameValue.text = general.Name;
            BattleHeroInfo.HeroTiValue.text = general.CurrentStamina.ToString();
            BattleHeroInfo.HeroWuValue.text = GameUI.FormatProperty(general.Force);
            BattleHeroInfo.HeroZhiValue.text = GameUI.FormatProperty(general.Intelligence);
            BattleHeroInfo.HeroDeValue.text = GameUI.FormatProperty(general.Morality);
            // A loyalty of 100 or more shows as "--" instead of a number.
            BattleHeroInfo.HeroZhongValue.text = general.Loyal >= 100 ? "--" : GameUI.FormatProperty(general.Loyal);
            // Pads the level to two digits, so level 7 shows as "07"; levels of 100 and over are
            // not cut.
            BattleHeroInfo.HeroLevelValue.text = general.Level.ToString().PadLeft(2, '0');
            BattleHeroInfo.HeroTypeTitle.text = general.ArmyType.GetDescription();
            BattleHeroInfo.HeroTypeValue.text = general.Army.ToString();
            BattleHeroInfo.HeroWeaponValue.text = general.GetWeapon().Name;
            BattleHeroInfo.HeroEquipValue.text = general.GetArmor().Name;
        }
    }

    internal void ShowGeneralMessage(BattleArmy army, string message = "")
    {
        // An empty or null message is replaced with a default text from the game data.
        if (string.IsNullOrEmpty(message))
        {
            message = GameData.GetText(10226);
        }
        _currentArmy = army;
        ShowOnlyMessage(message);
    }

    internal void ShowOnlyMessage(string message = "", Action callback = null, float time = 0f)
    {
        // The RectTransform is fetched on first use and cached for later calls.
        if (_messageControllerRectTransform == null)
        {
            _messageControllerRectTransform = _messageController.GetComponent<RectTransform>();
        }

        // The message box is set to 400 units wide along its current anchors before each message
        // is shown.
        if (BattleLogic.GetCurrentSide() == BattleLogic.CurrentBattle.PlayerSide && BattleLogic.CurrentBattle.CurrentStage != BattleStage.Deployment)
        {
            _messageControllerRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 400);
        }
        else
        {
            _messageControllerRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 400);
        }

        // The callback and time are passed through unchanged to the MessageController.
        _messageController.ShowMessage(message, callback, time);
    }

    public void HideMessage()
    {
        _messageController.Hide();
    }
}
