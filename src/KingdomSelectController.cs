/*
 * Lets the player pick a diplomacy target kingdom inside a parent DominationController.
 * ShowForDiplomacy slides the panel in and builds one button per active kingdom. _selectKingdom
 * tracks a single pick, and onSelectKingdomOk writes that kingdom into the domination's
 * TargetCommand and advances it with NextStep. Hide destroys the buttons and slides the panel out.
 */
using Game.Data;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class KingdomSelectController : MonoBehaviour
{
    public Vector2 ShowPosition = new Vector2(0, 10);
    private Vector2 OriginalPosition;
    /// <summary>
    /// Found in the parent hierarchy at wake; onSelectKingdomOk writes the pick into its
    /// TargetCommand.
    /// </summary>
    private DominationController _domination;
    private GameObject[] _kingdomButtoms;
    private Sprite[] _flags;
    private const string KINGDOM_PREFIX = "kingdom";
    /// <summary>
    /// Button of the current pick, kept disabled so the same kingdom can't be clicked twice.
    /// </summary>
    private Button _selectedKindom;
    
    void Awake()
    {
        _domination = GetComponentInParent<DominationController>();
    }

    void Start()
    {
        OriginalPosition = transform.localPosition;

    }

    public void ShowForDiplomacy()
    {
        // Slides in toward the position recorded in Start, then rebuilds the buttons from scratch.
        GameUI.MoveIn(gameObject, OriginalPosition, Vector2.down);
        _destoryKingdomButtons();
        var gamePlay = Game.GameData.GetGamePlay();
        _flags = AlleriaUnity.LoadAll<Sprite>("Scenario/KingdomFlags", true);
        var kingdoms = Game.GameData.GetAllActiveKingdomsBySorce();
        var playerKingdom = gamePlay.PlayerKingdom;
        var content = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
        _kingdomButtoms = new GameObject[kingdoms.Length];

        for (var loop = 0; loop < kingdoms.Length; loop++)
        {
            var kingdom = kingdoms[loop];
            // Rows step 32 down from y = 150: the fourth kingdom (loop 3) sits at 150 - 96 = 54.
            var button = AlleriaUnity.Instantiate<GameObject>("Main/btnKingdomSelect", content.transform, new Vector2(0, 150-loop * 32), true);
            button.transform.Find("imgSelected").gameObject.SetActive(false);
            // The "kingdom"+Id name is parsed back into the id on confirm.
            button.name = KINGDOM_PREFIX + kingdom.Id;
            button.transform.Find("imgFlag").GetComponent<Image>().sprite = GameUI.GetCityImage(kingdom.KingColor, string.Empty);
            button.transform.Find("txtName").GetComponent<Text>().text = kingdom.Name;
            button.transform.Find("txtCityNum").GetComponent<Text>().text = kingdom.GetCities().Length + Game.GameData.GetText(10307);
            button.transform.Find("txtGeneralNum").GetComponent<Text>().text = kingdom.GetGenerals().Length + Game.GameData.GetText(10308);
            var king = kingdom.GetKing();
            button.transform.Find("imgLeaderFace").GetComponent<Image>().sprite =
                king != null ? GameUI.GetGeneralImage(king) : AlleriaUnity.Load<Sprite>("Common/Empty");
            // The first diplomacy record of the player's kingdom that targets this kingdom, or
            // null when there is none.
            var diplomacy = playerKingdom.Diplomacies.Where(d => d.TagertKingdomId == kingdom.Id).FirstOrDefault();

            // The alliance badge shows for kingdoms with a record and for the player's own; its
            // months read "--" when there is no record.
            button.transform.Find("imgAlliance").gameObject.SetActive(diplomacy != null || playerKingdom == kingdom);
            button.transform.Find("imgAlliance/txtAlliance").GetComponent<Text>().text
                = string.Format(Game.GameData.GetText(10309), diplomacy == null ? "--" : diplomacy.LeftMonths.ToString());
            // Only other kingdoms with no diplomacy record can be picked.
            button.GetComponent<Button>().interactable = kingdom != playerKingdom && diplomacy == null;
            button.GetComponent<Button>().onClick.AddListener(_selectKingdom);
            _kingdomButtoms[loop] = button;
        }
    }

    private void _selectKingdom()
    {
        // The previous pick is re-enabled and unmarked before the new one is marked; Unity's
        // object test is false for destroyed buttons.
        if (_selectedKindom)
        {
            _selectedKindom.interactable = true;
            _selectedKindom.transform.Find("imgSelected").gameObject.SetActive(false);
        }
        _selectedKindom = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        _selectedKindom.interactable = false;
        _selectedKindom.transform.Find("imgSelected").gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing until a kingdom of the buttons now shown is picked; _selectedKindom is set only
    /// by _selectKingdom, and a hidden panel's buttons are destroyed.
    /// </summary>
    public void onSelectKingdomOk()
    {
        if (_selectedKindom == null)
            return;
        var id = Int16.Parse(_selectedKindom.name.Substring(KINGDOM_PREFIX.Length));
        _domination.TargetCommand.TargetKingdom = Game.GameData.GetKingdomById(id);

        _domination.NextStep();
    }

    public void Hide()
    {
        _destoryKingdomButtons();
        GameUI.MoveOut(gameObject, Vector2.up, true);
    }

    /// <summary>
    /// Destroys the buttons but keeps the array, which the next ShowForDiplomacy replaces.
    /// </summary>
    private void _destoryKingdomButtons()
    {
        if (_kingdomButtoms != null)
        {
            foreach (var button in _kingdomButtoms)
            {
                GameObject.DestroyObject(button);
            }
        }
    }
}
