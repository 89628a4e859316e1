/*
 * Settings panel that mirrors GameInstance options onto toggles. OnEnable loads the settings and
 * sets the toggles, FixedUpdate copies the toggles back on every physics step, and OnDisable saves
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingController : MonoBehaviour
{

    private Toggle[] _fightSpeedToggles;
    private Toggle _music;
    private Toggle _mapLine;
    private Toggle _arrowNeedGold;
    private Toggle _generalNeverDie;
    private Toggle _specialGeneral;

    void Awake()
    {
        _fightSpeedToggles = transform.Find("Options/FightSpeed").GetComponentsInChildren<Toggle>();
        _music = transform.Find("Options/Music").GetComponent<Toggle>();
        _mapLine = transform.Find("Options/MapLine").GetComponent<Toggle>();
        _arrowNeedGold = transform.Find("Options/ArrowNeedGold").GetComponent<Toggle>();
        _generalNeverDie = transform.Find("Options/GeneralNeverDie").GetComponent<Toggle>();
        _specialGeneral = transform.Find("Options/SpecialGeneral").GetComponent<Toggle>();
    }

    void OnEnable()
    {
        GameInstance.LoadSetting();
        _music.isOn = GameInstance.Music;
        _mapLine.isOn = GameInstance.MapLine;
        // Only speeds 0 to 2 have a toggle; any other value leaves the fight-speed toggles as they
        // are.
        switch ((FightSpeedType) GameInstance.FightSpeed)
        {
            case FightSpeedType.SPEED0:
                _fightSpeedToggles[0].isOn = true;
                break;
            case FightSpeedType.SPEED1:
                _fightSpeedToggles[1].isOn = true;
                break;
            case FightSpeedType.SPEED2:
                _fightSpeedToggles[2].isOn = true;
                break;
        }
        _generalNeverDie.isOn = GameInstance.GeneralNeverDie;
        _specialGeneral.isOn = GameInstance.SpecialGeneral;
        _arrowNeedGold.isOn = GameInstance.ArrowNeedGold;
    }

    void OnDisable()
    {
        GameInstance.SaveSetting();
    }

    void FixedUpdate()
    {
        GameInstance.Music = _music.isOn;
        GameInstance.MapLine = _mapLine.isOn;
        // If several toggles are on, the highest index wins, because later matches overwrite
        // earlier ones.
        for (int i = 0; i < _fightSpeedToggles.Length; i++)
        {
            if (_fightSpeedToggles[i].isOn)
                GameInstance.FightSpeed = i;
        }

        GameInstance.GeneralNeverDie = _generalNeverDie.isOn;
        GameInstance.SpecialGeneral = _specialGeneral.isOn;
        GameInstance.ArrowNeedGold = _arrowNeedGold.isOn;
    }

    public void Close()
    {
        // Deactivating first fires OnDisable, so the settings are saved before the object is
        // destroyed.
        gameObject.SetActive(false);
        DestroyObject(gameObject);
    }

    public void Restart()
    {
        Close();
        // Closes the panel and then fades to the Title scene.
        GameUI.FadeOut("Title");
    }

    public void LoadGame()
    {
        GameUI.ShowGameLoad();
    }
}
