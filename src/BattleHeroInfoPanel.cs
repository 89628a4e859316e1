/*
 * Fills the fixed caption labels of a battle hero info panel with localized strings looked up by
 * numeric text id, once, when the component wakes. The class never writes the value fields, and
 * HeroTypeTitle is the one title field it leaves unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

public class BattleHeroInfoPanel : MonoBehaviour
{
    public Text HeroNameValue;
    public Text HeroLevelTitle;
    public Text HeroLevelValue;
    public Text HeroTypeTitle;
    public Text HeroTypeValue;
    public Text HeroTiTitle;
    public Text HeroTiValue;
    public Text HeroZhiTitle;
    public Text HeroZhiValue;
    public Text HeroWuTitle;
    public Text HeroWuValue;
    public Text HeroJiTitle;
    public Text HeroJiValue;
    public Text HeroZhongTitle;
    public Text HeroZhongValue;
    public Text HeroDeTitle;
    public Text HeroDeValue;
    public Text HeroWeaponTitle;
    public Text HeroWeaponValue;
    public Text HeroEquipTitle;
    public Text HeroEquipValue;

    /// <summary>
    /// Awake runs once, when the object is first activated, so the captions are set before the
    /// panel is first drawn. Every title field used below must be assigned in the inspector, or
    /// this throws a NullReferenceException.
    /// </summary>
    void Awake()
    {
        HeroLevelTitle.text = GameData.GetText(10188);
        HeroTiTitle.text = GameData.GetText(10189);
        HeroZhiTitle.text = GameData.GetText(10190);
        HeroWuTitle.text = GameData.GetText(10191);
        HeroJiTitle.text = GameData.GetText(10192);
        HeroZhongTitle.text = GameData.GetText(10193);
        HeroDeTitle.text = GameData.GetText(10194);
        HeroWeaponTitle.text = GameData.GetText(10195);
        HeroEquipTitle.text = GameData.GetText(10196);
    }
}
