/*
 * Keeps the fight scene's transforms and controllers in static fields, filled by Init from the
 * "FightRoot" object; everything else reads these fields, so Init must run first, as
 * FightController.Awake does. It subscribes to FightArmyLogic.OnUseStragegy and turns each
 * strategy into lines spoken by the generals. ShowFightInfo and HideFightInfo toggle the info
 * overlay and lock or unlock field clicks with it. The last two methods convert between field tile
 * coordinates and local positions on the scaled field image.
 */
using Game;
using Game.Data;
using Game.Logic;
using UnityEngine;
using UnityEngine.UI;

public static class FightScene
{
    public static Transform Fight;
    public static Transform FightField;
    public static Transform FightCommand;
    public static Transform FightInfo;
    public static Transform FightFormat;

    public static FightController FightCtrl;
    public static FightCommandController CommandCtrl;
    public static GameBaseController BaseCtrl;

    /// <summary>
    /// Edge of one field tile in pixels of the field sprite, before scaling to the displayed size.
    /// </summary>
    public const int FIGHTFIELD_TILE_LENGTH = 40;

    public static void Init()
    {
        var root = GameObject.Find("FightRoot").transform;
        Fight = root.Find("Fight");
        FightField = Fight.Find("ScrollMap/Viewport/FightField");
        FightCommand = Fight.Find("FightCommand");
        FightInfo = Fight.Find("FightInfo");
        // FightFormat sits under the root, not under Fight.
        FightFormat = root.Find("FightFormat");

        FightCtrl = Fight.GetComponent<FightController>();
        CommandCtrl = FightCommand.GetComponent<FightCommandController>();
        BaseCtrl = Fight.GetComponent<GameBaseController>();

        // Removed first, so a later fight's Init leaves the handler subscribed once.
        FightArmyLogic.OnUseStragegy -= FightArmyLogic_OnUseStragegy;
        FightArmyLogic.OnUseStragegy += FightArmyLogic_OnUseStragegy;
    }

    /// <summary>
    /// The army using the strategy speaks a line; for Challenge and Stop the opponent answers one
    /// second later with text chosen by success.
    /// </summary>
    static void FightArmyLogic_OnUseStragegy(FightArmy army, FightStrategy strategy, bool success)
    {
        var opponentArmy = army.OpponentArmy;

        switch (strategy)
        {
            case FightStrategy.Bomb:
                Talk(army.Side, GameData.GetText(10266));
                break;
            case FightStrategy.Challenge:
                Talk(army.Side, GameData.GetText(10267));
                Talk(opponentArmy.Side, success ? GameData.GetText(10268) : GameData.GetText(10269), 1f);
                break;
            case FightStrategy.FireArrow:
                Talk(army.Side, GameData.GetText(10270));
                break;
            case FightStrategy.LongBow:
                Talk(army.Side, GameData.GetText(10271));
                break;
            case FightStrategy.Raise:
                Talk(army.Side, GameData.GetText(10272));
                break;
            case FightStrategy.Stop:
                Talk(army.Side, GameData.GetText(10273));
                Talk(opponentArmy.Side, success ? GameData.GetText(10274) : GameData.GetText(10275), 1f);
                break;
        }
    }

    public static void ShowFightInfo(string message)
    {
        // Disabling the field button while the overlay is up keeps field clicks from calling
        // Pause; HideFightInfo enables it again.
        FightField.GetComponent<Button>().interactable = false;
        FightInfo.Find("Title").GetComponent<Text>().text = message;
        FightInfo.gameObject.SetActive(true);
    }

    public static void HideFightInfo()
    {
        FightField.GetComponent<Button>().interactable = true;
        FightInfo.gameObject.SetActive(false);
    }

    public static void Talk(Game.FightSide side, string message, float delay = 0)
    {
        CommandCtrl.Talk(side, message, delay);
    }

    public static Vector2 GetFightFieldPosition(Point fieldPoint)
    {
        // ratio is displayed height over sprite height; a 600-high rect over a 400-high sprite
        // gives 1.5.
        var canvasScaleHeight = FightField.GetComponent<RectTransform>().rect.size.y;
        var imgSizeHeight = FightField.GetComponent<Image>().sprite.textureRect.size.y;
        var ratio = canvasScaleHeight / imgSizeHeight;        
        // Tile (0,0) gives (20 - 320, 200 - 20) = (-300, 180), the tile centre, times the ratio;
        // with 1.5 that is (-450, 270). Y grows downward in tiles but upward on screen.
        return new Vector2(fieldPoint.X * FIGHTFIELD_TILE_LENGTH + 20 - 320, 200 - fieldPoint.Y * FIGHTFIELD_TILE_LENGTH - 20) * ratio;
    }

    public static Point GetFightFieldLocation(Vector2 fieldPoint)
    {
        // Reversing (-450, 270) with ratio 1.5 gives (-300 + 320) / 40 = 0.5 and (200 - 180) / 40
        // = 0.5, which GameMath.Int turns into the tile's integer coordinates.
        var canvasScaleHeight = FightField.GetComponent<RectTransform>().rect.size.y;
        var imgSizeHeight = FightField.GetComponent<Image>().sprite.textureRect.size.y;
        var ratio = canvasScaleHeight / imgSizeHeight;
        // Inverse of GetFightFieldPosition without the half-tile offset, so any point inside a
        // tile maps back to that tile; the ratio is taken off before the offset.
        return new Point(GameMath.Int((fieldPoint.x / ratio + 320f)/FIGHTFIELD_TILE_LENGTH), GameMath.Int((200f - fieldPoint.y / ratio)/FIGHTFIELD_TILE_LENGTH));
    }
}
