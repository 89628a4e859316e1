/*
 * Checks the title screen's login, the lock on expired paid time, quitting and error reporting
 * against the local test server that GameRun starts. Requests the server answered are matched
 * through Served in the form of a path, an arrow and a status, and Engine presses keys and records
 * whether quit was requested.
 */
using System.Net;
using System.Net.Sockets;
using Game;
using StandIn;
using Xunit;

public class TitleTests
{
    [Fact]
    public void StartLogsInAndShowsTheAccount()
    {
        GameRun.Start();
        Assert.Null(GameRun.Find("Canvas/BtnsPanel"));
        // The buttons panel stays absent until login fills UIDText, which may take up to 60
        // seconds.
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/UIDText").StartsWith("ID:"), 60));

        // The address lookup gets 404, and login still goes on.
        Assert.True(GameRun.Served("/iplookup/iplookup.php  -> 404"));
        Assert.True(GameRun.Served("userLogin -> 200"));
        Assert.Equal("ID:" + GameData.entryResult.uid, GameRun.Text("Canvas/UIDText"));
        Assert.Equal(GameData.entryResult.qqGroup, GameRun.Text("Canvas/txtQQ"));
        Assert.Equal(AlleriaUnity.GetDataTime(GameData.entryResult.expireTime), GameRun.Text("Canvas/palExpireTime/ExpireTimeText"));
        Assert.NotNull(GameRun.Find("Canvas/BtnsPanel"));
        Assert.Null(GameRun.Find("Canvas/LoadingImage"));
        Assert.True(GameRun.Until(() => GameRun.Served("keepOnline -> 200"), 70));

        // A lookup still unanswered after five seconds gives its answer, empty, once.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 takes a free port; nothing ever replies, so only the timeout can call back, and
        // eight seconds is past the five it allows.
        silent.Start();
        int answers = 0;
        GameInvok.Instance.StartCoroutine(NetworkHelper.GetHttp("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", s => answers++));
        GameRun.Wait(8);
        silent.Stop();
        Assert.Equal(1, answers);
    }

    [Fact]
    public void ExpiredPaidTimeLocksNewAndLoadGameAndOffersTheBuyMenu()
    {
        GameRun.StartLoggedIn();

        GameRun.Call("Title", "NewGame");
        // With paid time expired, neither NewGame nor LoadGame opens its panel.
        Assert.Null(GameRun.Find("Canvas/palScenario"));
        Assert.Equal(GameData.GetText(10385), GameRun.Text("Canvas/Tip/TipText"));
        GameRun.Call("Title", "LoadGame");
        Assert.Null(GameRun.Find("Canvas/palSave"));

        // Dismissing the expiry tip leads straight to the buy menu.
        GameRun.Click("Canvas/Tip/OkBtn");
        Assert.True(GameRun.Until(() => GameRun.Find("Canvas/BuyMenu") != null));
    }

    [Fact]
    public void EscapeAsksThenQuitsAndExitGameQuits()
    {
        GameRun.StartLoggedIn();

        Engine.PressKey("Escape");
        Assert.True(GameRun.Until(() => GameRun.Text("Canvas/Tip/TipText") == GameData.GetText(TextConfigID.GameInvok_Txt_TCYX)));
        // Escape only asks; quitting waits for OkBtn, while ExitGame quits with no question.
        Assert.False(Engine.QuitRequested);
        GameRun.Click("Canvas/Tip/OkBtn");
        Assert.True(Engine.QuitRequested);

        GameRun.StartLoggedIn();
        GameRun.Call("Title", "ExitGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void AnErrorLoggedOnTheTitleIsReported()
    {
        GameRun.StartLoggedIn();

        UnityEngine.Debug.LogError("test error");

        // The logged error is sent to the report address, and the test waits until the server has
        // answered it.
        Assert.True(GameRun.Until(() => GameRun.Served("reports.example:2333/es  -> 200")));
    }
}
