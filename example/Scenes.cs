/*
 * Builds each scene's objects in code: Register ties the three scene names to builders, two of
 * which capture a portal URL for their controller. Every builder first adds the sound objects,
 * then creates one named object per script field and assigns it. Make goes through the stub
 * AddComponent, which runs a script's Awake at once, so Awake sees the fields still unset; only
 * code that runs later finds them filled. The game builder also wires the reel, wheel and game
 * controllers to one another.
 */
using UnityEngine;
using UnityEngine.UI;

// The three scenes as the editor would hold them: every field the scripts use, assigned to objects named as
// the fields. Sprites and clips are blank placeholders.
public static class Scenes
{
    public static void Register(string loginApiUrl, string currentResultApiUrl)
    {
        // Nothing is built here; the lambdas carry the URLs to the builders whenever they are
        // called.
        EngineHost.RegisterScene("LoginScene", () => BuildLogin(loginApiUrl));
        EngineHost.RegisterScene("LobbyScene", BuildLobby);
        EngineHost.RegisterScene("SlotGameScene", () => BuildGame(currentResultApiUrl));
    }

    static T Make<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    static void BuildSound()
    {
        SoundManager sound = Make<SoundManager>("SoundManager");
        sound.wheelSource = Make<AudioSource>("wheelSource");
        sound.sfxSource = Make<AudioSource>("sfxSource");
        // The stub AudioSource counts as playing for the clip's length after PlayOneShot, so after
        // a PlayOneShot of the wheel loop isPlaying stays true for 7 seconds.
        sound.wheelLoopClip = new AudioClip("wheelLoop", 7f);
        sound.buttonCloseClip = new AudioClip("buttonClose", 0.3f);
        sound.countdownClip = new AudioClip("countdownBeep", 0.2f);
    }

    static void BuildLogin(string loginApiUrl)
    {
        BuildSound();
        LoginController login = Make<LoginController>("LoginController");
        login.loginApiUrl = loginApiUrl;
        login.inputUser = Make<InputField>("inputUser");
        login.inputPassword = Make<InputField>("inputPassword");
        login.chkRemember = Make<Toggle>("chkRemember");
        login.btnLogin = Make<Button>("btnLogin");
        login.btnClose = Make<Button>("btnClose");
        login.txtMessage = Make<Text>("txtMessage");
    }

    static void BuildLobby()
    {
        BuildSound();
        LobbyController lobby = Make<LobbyController>("LobbyController");
        lobby.txtUserId = Make<Text>("txtUserId");
        lobby.btnFunTargetGame = Make<Button>("btnFunTargetGame");
        lobby.btnLogout = Make<Button>("btnLogout");
        // It has only a Transform, so show prints just its name, and only while the object is
        // active.
        lobby.overlayExpired = new GameObject("overlayExpired");
    }

    static void BuildGame(string currentResultApiUrl)
    {
        BuildSound();
        // Indexes 0 to 6 are result0 to result6, 7 is result2x and 8 is result4x.
        Sprite[] resultSprites = new Sprite[9];
        for (int i = 0; i < resultSprites.Length; i++)
            resultSprites[i] = new Sprite(i < 7 ? "result" + i : i == 7 ? "result2x" : "result4x");

        // The strip is laid out before the reel controller hides it.
        ReelStripAutoLayout strip = Make<ReelStripAutoLayout>("centerReelStrip");
        // Only the seven plain results go on the strip, as its children in index order.
        for (int i = 0; i < 7; i++)
        {
            SpriteRenderer item = Make<SpriteRenderer>("reelItem" + i);
            item.sprite = resultSprites[i];
            item.transform.SetParent(strip.transform);
        }

        WorldReelSlider slider = Make<WorldReelSlider>("worldReelSlider");
        slider.strip = strip.transform;

        CenterReelController reel = Make<CenterReelController>("centerReelController");
        reel.worldReelSlider = slider;
        reel.centerReelStripObject = strip.gameObject;
        reel.centerResultSprite = Make<SpriteRenderer>("centerResultSprite");
        reel.resultSprites = resultSprites;

        WheelSpinner wheel = Make<WheelSpinner>("wheelSpinner");
        wheel.wheelTransform = new GameObject("wheel").transform;

        SlotGameController game = Make<SlotGameController>("SlotGameController");
        game.currentResultApiUrl = currentResultApiUrl;
        game.txtUserId = Make<Text>("txtUserId");
        game.txtTimer = Make<Text>("txtTimer");
        game.txtStatus = Make<Text>("txtStatus");
        game.btnClose = Make<Button>("btnClose");
        game.overlayExpired = new GameObject("overlayExpired");
        game.wheelSpinner = wheel;
        game.centerReelController = reel;
        game.sprite2x = resultSprites[7];
        game.sprite4x = resultSprites[8];

        // The blink sits beside the image that it hides, so that it still runs while the image is hidden.
        game.timerBlinkEffect = Make<TimerBlinkEffect>("timerBlinkEffect");
        game.timerBlinkEffect.timerImage = Make<Image>("timerImage");

        // Three parallel arrays of ten are filled together, so history3, historyEx3 and
        // historyExImage3 share slot 3.
        game.historyTexts = new Text[10];
        game.historyExTexts = new Text[10];
        game.historyExImages = new Image[10];
        for (int i = 0; i < 10; i++)
        {
            game.historyTexts[i] = Make<Text>("history" + i);
            game.historyExTexts[i] = Make<Text>("historyEx" + i);
            game.historyExImages[i] = Make<Image>("historyExImage" + i);
        }

        // The Image goes on first, so it already exists when the anim's Awake runs inside
        // AddComponent; frame1 and frame2 are set only after that.
        GameObject animated = new GameObject("twoFrameImage");
        animated.AddComponent<Image>();
        TwoFrameUIImageAnim anim = animated.AddComponent<TwoFrameUIImageAnim>();
        anim.frame1 = new Sprite("frame1");
        anim.frame2 = new Sprite("frame2");

        CountdownTimer countdown = Make<CountdownTimer>("countdownText");
        // The Text is added after the CountdownTimer, so a GetComponent<Text> in the timer's Awake
        // would find nothing.
        countdown.timerText = countdown.gameObject.AddComponent<Text>();
    }
}
