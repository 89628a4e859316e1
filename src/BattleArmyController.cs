/*
 * Keeps one on-field marker in step with a BattleArmy that is assigned from outside. While the
 * army is Active, Update redraws the marker every frame: its select highlight, its side-and-leader
 * sprite, its army type label, position, troop count and name. It also pushes the army's position
 * to the minimap. Start must run first, because the refresh uses the Image and Text that _initInfo
 * caches.
 */
using UnityEngine;
using Game;
using Game.Data;
using Game.Core;
using Game.Logic;
using UnityEngine.UI;

public class BattleArmyController : MonoBehaviour
{
    public BattleArmy Army { get; set; }
    private Image _image;
    private Text _typeText;

    // Use this for initialization
    void Start()
    {
        _initInfo();
    }

    void Update()
    {
        // Until Army is set, the marker does nothing.
        if (Army != null)
        {
            if (Army.Status == ArmyStatus.Active)
            {
                _refreshStatus();
                _refreshinfo();
            }
            else
            {
                // An army that is no longer Active hides its own marker, and a dead one takes its
                // minimap marker away. Update then stops running, so the marker is not refreshed
                // again.
                if (Army.Status == ArmyStatus.Dead)
                    BattleMiniMap.Instance.SetMiniMapHero(Army.Corps.Side == BattleSide.Defence ? BattleMiniMap.MapHeroType.ENEMY : BattleMiniMap.MapHeroType.USER,
                                                          Army.General.Name, Vector2.zero, true);
                gameObject.SetActive(false);
            }
        }
    }

    private void _initInfo()
    {
        _image = GetComponent<Image>();
        _typeText = transform.Find("imgType").GetComponent<Text>();
    }

    private void _refreshinfo()
    {
        // The sprite depends on both side and leadership: Defence armies get the enemy pair, and
        // every other side gets the user pair.
        if (Army.Corps.Side == BattleSide.Defence)
        {
            _image.sprite = Army.IsLeader ? AlleriaUnity.Load<Sprite>("Battle/enemy_main_hero") : AlleriaUnity.Load<Sprite>("Battle/enemy_hero");
        }
        else
        {
            _image.sprite = Army.IsLeader ? AlleriaUnity.Load<Sprite>("Battle/User_main_hero") : AlleriaUnity.Load<Sprite>("Battle/user_hero");
        }
        switch (Army.General.ArmyType)
        {
            case ArmyType.Plain:
                _typeText.text = GameData.GetText(10143);
                break;
            case ArmyType.Mountain:
                _typeText.text = GameData.GetText(10144);
                break;
            case ArmyType.Navy:
                _typeText.text = GameData.GetText(10145);
                break;
        }
        AlleriaUnity.SetTextNewLine(_typeText);

        transform.Find("txtName").GetComponent<Text>().color = Color.black;
        transform.localPosition = BattleInstance.GetBattleFieldPosition(Army.Location);

        transform.Find("txtArmy").GetComponent<Text>().text = (Army.General.Army / GameParams.GENERAL_UNIT_AMOUNT).ToString();

        // Names of up to two characters get size 15, so a three-character name gets 13.
        transform.Find("txtName").GetComponent<Text>().fontSize = Army.General.Name.Length <= 2 ? 15 : 13;
        transform.Find("txtName").GetComponent<Text>().text = Army.General.Name;


        // The minimap uses the field position scaled by 0.17, so a marker at (100, 200) appears at
        // (17, 34). The last flag is false on this path, since it runs only for Active armies.
        BattleMiniMap.Instance.SetMiniMapHero(Army.Corps.Side == BattleSide.Defence ? BattleMiniMap.MapHeroType.ENEMY : BattleMiniMap.MapHeroType.USER,
                                                             Army.General.Name,
                                                            transform.localPosition * 0.17f,
                                                            Army.Status == ArmyStatus.Dead);
    }

    private void _refreshStatus()
    {
        // The highlight shows for the selected army and for any army flagged Marked, such as the
        // candidates the attack command marks when several enemies are adjacent.
        transform.Find("imgSelect").gameObject.SetActive(Army.Selected || Army.Marked);
    }
}
