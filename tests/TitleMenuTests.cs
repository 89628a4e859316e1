/*
 * Drives the title screen end to end through GameRun, which starts the game against a local test
 * server, clicks objects by their Canvas path, waits with Until or Wait, and reads back texts and
 * the requests the server has served. Most tests begin with StartLoggedIn. Tests that change a
 * server answer or a GameInstance setting put some of them back, in a finally block or at the end,
 * so later tests see the defaults. The tests cover buying paid time, sharing, the about tabs,
 * settings that last across a restart, an offered update with the intro cartoon, and listing and
 * resuming a save.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Game;
using Game.Logic;
using UnityEngine;
using Xunit;

public class TitleMenuTests
{
    [Fact]
    public void BuyingGoesToThePaymentAndEndsUnpaidUnlessTheServerSaysPaid()
    {
        GameRun.StartLoggedIn();
        GameRun.Click("Canvas/BuyBtn");
        Assert.True(GameRun.Until(() => GameRun.Find("Canvas/BuyMenu/0/BuyBtn") != null));
        // The expected name formats the shop item text with 30 and turns each literal backslash-n
        // pair into a real newline, so it matches the text the menu shows.
        Assert.Equal(string.Format(GameData.GetText(TextConfigID.ShopItem_Txt_SYTS), 30).Replace("\\n", "\n"), GameRun.Text("Canvas/BuyMenu/0/ItemNameText"));

        // The confirm menu does not exist until the item's own buy button is clicked.
        Assert.Null(GameRun.Find("Canvas/BuyMenu/BuyConfirmMenu"));
        GameRun.Click("Canvas/BuyMenu/0/BuyBtn");
        GameRun.Click("Canvas/BuyMenu/BuyConfirmMenu/BuyBtn");
        Assert.True(GameRun.Until(() => GameRun.Served("aibeiPayFinish")));
        // Six seconds with the server still answering unpaid must not produce the success tip.
        GameRun.Wait(6);
        Assert.NotEqual(GameData.GetText(TextConfigID.Mune_Txt_PaySucces), GameRun.Text("Canvas/Tip/TipText"));

        // The title keeps asking after the first answer, so once the server says paid the success
        // tip appears with no further click; finally puts the unpaid answer back even if an
        // assertion fails.
        GameRun.Server.PayAnswerPaid = true;
        try
        {
            Assert.True(GameRun.Until(() => GameRun.Text("Canvas/Tip/TipText") == GameData.GetText(TextConfigID.Mune_Txt_PaySucces)));
            GameRun.Wait(0.1f);
            GameRun.Click("Canvas/Tip/OkBtn");
            // Still expired: the title asks to buy again.
            GameRun.Wait(0.1f);
            Assert.Equal(GameData.GetText(10385), GameRun.Text("Canvas/Tip/TipText"));
        }
        finally
        {
            GameRun.Server.PayAnswerPaid = false;
        }
    }

    [Fact]
    public void SharingReachesTheServerWhichRefusesTheReward()
    {
        GameRun.StartLoggedIn();
        // Taken before sharing, so the later check shows the refused reward left the paid time
        // unchanged.
        var expiry = GameData.entryResult.expireTime;
        GameRun.Click("Canvas/AboutButton");
        GameRun.Click("Canvas/palAboutShare/ShareButton");
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/Tip/TipText") == GameData.GetText(TextConfigID.GameInvok_Txt_SFC)));
        Assert.Equal(expiry, GameData.entryResult.expireTime);
        GameRun.Wait(0.1f);
        GameRun.Click("Canvas/Tip/OkBtn");
        GameRun.Wait(0.1f);
        // Once the tip is dismissed, the expired account gets the same buy-again tip as after
        // paying.
        Assert.Equal(GameData.GetText(10385), GameRun.Text("Canvas/Tip/TipText"));

        GameRun.StartLoggedIn();
        // Counted after the restart, so a larger count shows this second share button also sent a
        // request.
        var shares = GameRun.Server.Requests.Count;
        GameRun.Click("Canvas/AboutButton");
        GameRun.Click("Canvas/palAboutShare/WechatShareButton");
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/Tip/TipText") == GameData.GetText(TextConfigID.GameInvok_Txt_SFC)));
        Assert.True(GameRun.Server.Requests.Count > shares);
    }

    [Fact]
    public void AboutMenuSwitchesTabsOpensTheForumAndGoesBack()
    {
        GameRun.StartLoggedIn();
        GameRun.Click("Canvas/AboutButton");
        GameRun.Wait(0.1f);
        Assert.NotNull(GameRun.Find("Canvas/palAboutShare/palAbout"));

        GameRun.Click("Canvas/palAboutShare/tglMarker");
        // Each tab toggle shows only its own panel and removes the one shown before.
        GameRun.Click("Canvas/palAboutShare/tglContact");
        Assert.NotNull(GameRun.Find("Canvas/palAboutShare/palContact"));
        Assert.Null(GameRun.Find("Canvas/palAboutShare/palAbout"));
        GameRun.Click("Canvas/palAboutShare/tglMarker");
        Assert.NotNull(GameRun.Find("Canvas/palAboutShare/palMarker"));
        Assert.Null(GameRun.Find("Canvas/palAboutShare/palContact"));
        // Printed captures what is logged during the click, and the forum button is checked
        // through the OpenURL line it writes.
        Assert.Contains("OpenURL: http", GameRun.Printed(() => GameRun.Click("Canvas/palAboutShare/OpenBaiDu")));

        GameRun.Click("Canvas/palAboutShare/BackButton");
        // Back removes the whole about and share panel, not only the current tab.
        Assert.Null(GameRun.Find("Canvas/palAboutShare"));
    }

    [Fact]
    public void SettingsAreKeptForTheNextStartAndItsButtonsWork()
    {
        GameRun.StartLoggedIn();
        GameRun.Call("Title", "ShowSetting");
        // Read before toggling, so after the restart the saved value must be its inverse.
        var music = GameInstance.Music;
        GameRun.Click("Canvas/Setting/Options/Music");
        GameRun.Click("Canvas/Setting/Options/ArrowNeedGold");
        GameRun.Click("Canvas/Setting/Options/FightSpeed/Speed2");
        // Speed2 then Speed1 leaves speed 1 chosen, which the restart later reads back.
        GameRun.Click("Canvas/Setting/Options/FightSpeed/Speed1");
        GameRun.Wait(0.1f);
        GameRun.Call("SettingController", "Close");
        GameRun.Wait(0.1f);
        Assert.Null(GameRun.Find("Canvas/Setting"));

        // The in-memory settings are overwritten with other values before restarting on the same
        // data, so the asserted values can only come from what was saved.
        GameInstance.Music = music;
        GameInstance.FightSpeed = 0;
        GameInstance.ArrowNeedGold = true;
        GameRun.StartLoggedIn(sameData: true);
        Assert.Equal(!music, GameInstance.Music);
        Assert.False(GameInstance.ArrowNeedGold);
        GameRun.Call("Title", "ShowSetting");
        Assert.Equal(1, GameInstance.FightSpeed);
        // The reopened toggle must also show the saved value, not only the GameInstance field.
        Assert.False(GameRun.Find("Canvas/Setting/Options/ArrowNeedGold").GetComponent<UnityEngine.UI.Toggle>().isOn);

        GameRun.Call("SettingController", "LoadGame");
        GameRun.Click("Canvas/palSave/btnBack");
        Assert.True(GameRun.Until(() => GameRun.Find("Canvas/palSave") == null));
        GameRun.Call("SettingController", "Restart");
        // Restart must close both panels and bring back a title showing UIDText.
        Assert.True(GameRun.Until(() => GameRun.Find("Canvas/Setting") == null && GameRun.Find("Canvas/palSave") == null && GameRun.Find("Canvas/UIDText") != null));
        // Puts the setting back for later tests.
        GameInstance.ArrowNeedGold = true;
    }

    [Fact]
    public void TheServerCanOfferAnUpdateAndTheIntroCartoon()
    {
        // These answers are only needed while logging in, so they are reset right after start, in
        // finally even if start throws.
        GameRun.Server.UpdateType = 1;
        GameRun.Server.Picture = 1;
        try
        {
            GameRun.StartLoggedIn();
        }
        finally
        {
            GameRun.Server.UpdateType = 0;
            GameRun.Server.Picture = 0;
        }
        Assert.Equal(GameData.GetText(10349), GameRun.Text("Canvas/ConfirmBox/Message"));
        // Yes opens the update link that the entry result carries.
        Assert.Contains("OpenURL: " + GameData.entryResult.updateUrl, GameRun.Printed(() => GameRun.Click("Canvas/ConfirmBox/Yes")));

        Assert.True(GameRun.Until(() => GameRun.Find("Canvas/Cartoon/JumpButton") != null));
        // At most ten jumps of 1.5 seconds each, stopping as soon as the cartoon is gone, so a
        // cartoon that never closes cannot hang the test.
        for (var page = 0; page < 10 && GameRun.Find("Canvas/Cartoon") != null; page++)
        {
            GameRun.Until(() => GameRun.Find("Canvas/Cartoon/JumpButton") != null);
            GameRun.Click("Canvas/Cartoon/JumpButton");
            GameRun.Wait(1.5f);
        }
        Assert.Null(GameRun.Find("Canvas/Cartoon"));
        // Finishing the cartoon stores 1 under the Cartoon key.
        Assert.Equal(1, PlayerPrefs.GetInt("Cartoon"));
    }

    [Fact]
    public void ASavedGameIsListedWithItsIndexAndResumesInMain()
    {
        GameRun.StartLoggedIn();
        var play = GameRun.NewGamePlay();
        // Month 7 is saved to slot 1, which the list shows as entry save1 with its year and month.
        play.Month = 7;
        GameData.SaveGamePlay(1);

        GameRun.Call("Title", "ShowSetting");
        GameRun.Call("SettingController", "LoadGame");
        const string slot = "Canvas/palSave/Scroll View/Viewport/Content/save1";
        Assert.Equal(string.Format(GameData.GetText(10344), play.Year, 7), GameRun.Text(slot + "/txtStroyDate"));
        Assert.Equal(play.PlayerKingdom.Name, GameRun.Text(slot + "/txtGeneralName"));

        // A different play is started first, so the month read after the click comes from the file
        // and not from the play still in memory.
        GameData.StartGamePlay(GameData.GetAllScenarios()[0]);
        GameRun.Click(slot);
        Assert.True(GameRun.Until(() => GameRun.Find("Canvas") != null && GameRun.Find("Canvas").GetComponent<Main>() != null));
        Assert.Equal(7, GameData.GetGamePlay().Month);
        // The header shows the month number followed by text 10320.
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/imgHeader/txtMonth") == "7" + GameData.GetText(10320)));

        // A save file that holds anything but the game's own data is refused as it is read.
        var other = new MemoryStream();
        // A well-formed stream of another type, so the refusal comes from what the stream holds,
        // not from broken bytes.
        new BinaryFormatter().Serialize(other, new Dictionary<string, string>());
        File.WriteAllBytes(GameData.GetSaveFilePath(2), other.ToArray());
        Assert.Throws<SerializationException>(() => GameData.LoadGamePlay(2));
    }
}
