/*
 * Each fact goes through the scenes as a user would, typing into fields and clicking buttons by
 * object name, against the PortalServer that SceneTest starts for agent and secret with 3-second
 * rounds. Replies to the scenes' requests arrive over later frames, so the tests wait for them
 * with RunUntil. CanPlay starts false, so the account counts as expired unless a test sets it
 * before logging in.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The login, lobby and game jobs, through the example's scenes and the portal stand-in.
public class JobTests : SceneTest
{
    [Fact]
    public void LogInChecksTheFieldsThenAsksThePortal()
    {
        Load("LoginScene");
        EngineHost.Step();
        // With the password still empty, the click is refused at once with a message, so no frame
        // is needed.
        EngineHost.Type("inputUser", "agent");
        EngineHost.Click("btnLogin");
        Assert.Equal("Please enter password.", Find<Text>("txtMessage").text);

        EngineHost.Type("inputPassword", "wrong");
        EngineHost.Click("btnLogin");
        // A filled-in form disables the button until the portal's reply comes, and its message is
        // shown.
        Assert.False(Find<Button>("btnLogin").interactable);
        Assert.True(EngineHost.RunUntil(() => Find<Text>("txtMessage").text == "Invalid login or password.", 5));

        Assert.True(LogIn("secret"));
        // A successful login keeps the user name and the portal's token in PlayerPrefs.
        Assert.Equal("agent", PlayerPrefs.GetString("auth_username"));
        Assert.NotEqual("", PlayerPrefs.GetString("auth_token"));
    }

    [Fact]
    public void RememberedLoginIsFilledInAfterARestart()
    {
        Assert.True(LogIn("secret"));
        // Read again from the file, as the next start of the program would.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Load("LoginScene");
        EngineHost.Step();
        Assert.Equal("agent", Find<InputField>("inputUser").text);
        Assert.Equal("secret", Find<InputField>("inputPassword").text);
    }

    [Fact]
    public void LobbyKeepsAnExpiredAccountOutAndLogsOut()
    {
        Assert.True(LogIn("secret"));
        EngineHost.Step();
        Assert.Equal("agent", Find<Text>("txtUserId").text);
        // With CanPlay false the lobby shows the expired overlay, and Click returns false because
        // the game button is missing or not interactable.
        Assert.True(Shown("overlayExpired"));
        Assert.False(EngineHost.Click("btnFunTargetGame"));

        EngineHost.Click("btnLogout");
        Assert.True(EngineHost.RunUntil(() => Shown("LoginController"), 2));
        // Logging out goes back to the login scene and empties the saved token.
        Assert.Equal("", PlayerPrefs.GetString("auth_token"));

        // The portal puts CanPlay into its login reply, so it is set before the next login.
        portal.CanPlay = true;
        Assert.True(LogIn("secret"));
        EngineHost.Step();
        Assert.False(Shown("overlayExpired"));
        Assert.True(EngineHost.Click("btnFunTargetGame"));
        Assert.True(EngineHost.RunUntil(() => Shown("SlotGameController"), 2));
    }

    [Fact]
    public void GameRoundSpinsTheWheelToTheShownResult()
    {
        portal.CanPlay = true;
        Assert.True(LogIn("secret"));
        Load("SlotGameScene");
        WheelSpinner wheel = Find<WheelSpinner>("wheelSpinner");
        wheel.spinDuration = 0.5f;
        // Both spins are shortened so that they end inside a 3-second round.
        Find<CenterReelController>("centerReelController").spinDuration = 0.5f;
        Text status = Find<Text>("txtStatus");
        Text newest = Find<Text>("history0");

        Assert.True(EngineHost.RunUntil(() => status.text == "Ready", 3));
        Assert.Equal("FUNagent", Find<Text>("txtUserId").text);
        Assert.NotEqual("-", newest.text);

        // 6 s covers two 3-second rounds, so a new round starts within it.
        Assert.True(EngineHost.RunUntil(() => wheel.IsSpinning(), 6));
        Assert.Equal("Spinning...", status.text);
        Assert.True(EngineHost.RunUntil(() => status.text == "Ready", 3));
        // The wheel stops at the angle for the newest history number, read as an index into
        // resultAngles.
        Assert.Equal(wheel.resultAngles[int.Parse(newest.text)], wheel.wheelTransform.localEulerAngles.z);
    }

    [Fact]
    public void GameOfAnExpiredAccountShowsTheOverlayAndNeverSpins()
    {
        Assert.True(LogIn("secret"));
        Load("SlotGameScene");
        WheelSpinner wheel = Find<WheelSpinner>("wheelSpinner");
        Assert.True(EngineHost.RunUntil(() => Shown("overlayExpired"), 3));
        // 5 s is longer than one 3-second round, yet no spin may start.
        Assert.False(EngineHost.RunUntil(() => wheel.IsSpinning(), 5));
    }

    [Fact]
    public void GameReportsAMissingOrWrongToken()
    {
        Load("SlotGameScene");
        EngineHost.Step();
        Assert.Equal("Token missing.", Find<Text>("txtStatus").text);

        PlayerPrefs.SetString("auth_token", "wrong");
        Load("SlotGameScene");
        // The portal answers an unknown token with 401, which the scene shows as "Server error.".
        Assert.True(EngineHost.RunUntil(() => Find<Text>("txtStatus").text == "Server error.", 3));
    }

    [Theory]
    [InlineData("LoginScene")]
    [InlineData("SlotGameScene")]
    public void CloseButtonQuits(string scene)
    {
        bool quitting = false;
        System.Action onQuit = () => quitting = true;
        Application.quitting += onQuit;
        Load(scene);
        EngineHost.Step();
        EngineHost.Click("btnClose");
        Assert.True(EngineHost.RunUntil(() => EngineHost.quitRequested, 2));
        Assert.True(quitting);
        // Application.quitting is static and EngineHost.Reset doesn't clear it, so the handler is
        // removed to keep it from later tests.
        Application.quitting -= onQuit;
    }
}
