/*
 * Fills a general's detail card from a General: portrait, identity texts, stats with bars, and
 * worn weapon and armor. It then plays a scale-in animation and a sound. OnCloseSelf removes the
 * card by destroying its object.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Game.Data;
using Game.Logic;

public class GeneralDetail : MonoBehaviour
{
    public GameObject InfoRoot;
    public Image Face;

    public Text Name;
    public Text Kingdom;
    public Text City;
    public Text Identify;
    public Text Level;
    public Text Exp;
    public Text GeneralTitle;
    public Text GeneralType;

    public GameObject SkillNode1;
    public Text Skill1;
    public GameObject SkillNode2;
    public Text Skill2;

    public Text Army;
    public Text ArmyType;

    public Image StaminaProgress;
    public Text Stamina;
    public Image ForceProgress;
    public Text Force;
    public Image IntelligenceProgress;
    public Text Intelligence;
    public Image MoralityProgress;
    public Text Morality;
    public Image LoyalProgress;
    public Text Loyal;

    public Image ArmyMaxProgress;
    public Text ArmyMax;

    public Image WeaponIcon;
    public Text WeaponName;
    public Image ArmorIcon;
    public Text ArmorName;

    // Use this for initialization
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Show(General general)
    {
        var weapon = general.GetWeapon();
        var armor = general.GetArmor();

        Face.sprite = GameUI.GetGeneralImage(general);
        Name.text = general.Name;
        Kingdom.text = general.GetKingdom().Name;
        City.text = general.GetCity().Name;
        // Kings and other generals get different identity texts, and kings also show no loyalty
        // value below.
        Identify.text = general.IsKing ? GameData.GetText(10295) : GameData.GetText(10296);
        Level.text = string.Format("{0}/{1}", general.Level, GameParams.GENERAL_MAX_LEVEL);
        Exp.text = string.Format("{0}/{1}", general.Experience, GameParams.GENERAL_MAX_EXPERIENCE);
        GeneralTitle.text = general.IsSuper ? GameData.GetText(10297) : GameData.GetText(10298);
        GeneralType.text = GameData.GetText(10299);
        // Both skill rows are hidden for every general.
        SkillNode1.SetActive(false);
        SkillNode2.SetActive(false);
        Army.text = general.Army.ToString();
        ArmyType.text = general.ArmyType.GetDescription();

        Stamina.text = general.Stamina.ToString();
        // Stats are read on a 0 to 100 scale, so the bar fill is the value over 100. For example,
        // Force 75 fills 0.75.
        StaminaProgress.fillAmount = general.Stamina / 100f;
        Force.text = general.Force.ToString();
        ForceProgress.fillAmount = general.Force / 100f;
        Intelligence.text = general.Intelligence.ToString();
        IntelligenceProgress.fillAmount = general.Intelligence / 100f;
        Morality.text = general.Morality.ToString();
        MoralityProgress.fillAmount = general.Morality / 100f;
        // A king's loyalty shows as -- with a full bar.
        Loyal.text = general.IsKing ? "--" : general.Loyal.ToString();
        LoyalProgress.fillAmount = general.IsKing ? 1f : general.Loyal / 100f;
        // Army max shows the game-wide cap with a full bar, not a value from the general.
        ArmyMax.text = GameParams.GENERAL_MAX_ARMY.ToString();
        ArmyMaxProgress.fillAmount = 1f;

        // Weapon and armor are used without a null check, so the general must have both.
        WeaponName.text = weapon.Name;
        WeaponIcon.sprite = GameUI.GetEquipmentImage(weapon);
        ArmorName.text = armor.Name;
        ArmorIcon.sprite = GameUI.GetEquipmentImage(armor);

        // The card grows from zero scale over 0.6 seconds with a cubic ease-out.
        iTweenHelper.ScaleFrom(InfoRoot, Vector3.zero, 0.6f, 0, false, iTween.EaseType.easeOutCubic);
        GameUI.PlaySound(gameObject, "Common/ButtonEnter");
    }

    public void OnCloseSelf()
    {
        // Closing destroys the whole card object rather than hiding it.
        Destroy(gameObject);
    }
}
