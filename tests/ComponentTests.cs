/*
 * Each fact drives one script of the game scene on its own. The SceneTest constructor and this one
 * build the scene, a first EngineHost.Step runs the scripts' Start, and the test then calls the
 * script directly, shortens its durations and waits in real time with RunUntil or RunFor. Objects
 * are looked up by their scene names, so a renamed object makes Find fail here. Sounds are checked
 * through the sources of SoundManager.Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game scene's parts, in the example's SlotGameScene with no account (its controller stops at "Token missing.").
public class ComponentTests : SceneTest
{
    public ComponentTests()
    {
        Load("SlotGameScene");
    }

    [Fact]
    public void WheelSpinsToTheResultAngleAndRefusesWhatItShould()
    {
        // Load only builds the scene; this frame runs the scripts' Start, so the wheel is set up
        // before a spin is asked for.
        EngineHost.Step();
        WheelSpinner wheel = Find<WheelSpinner>("wheelSpinner");
        // Shortened so that the spin ends well inside RunUntil's 2-second timeout.
        wheel.spinDuration = 0.3f;
        int completed = 0;
        wheel.OnSpinCompleted += () => completed++;

        wheel.StartSpinToResult(3, "A");
        Assert.True(wheel.IsSpinning());
        Assert.True(SoundManager.Instance.wheelSource.isPlaying);
        Assert.True(EngineHost.RunUntil(() => !wheel.IsSpinning(), 2));
        // The test expects exactly the entry of resultAngles, not an angle near it.
        Assert.Equal(wheel.resultAngles[3], wheel.wheelTransform.localEulerAngles.z);
        Assert.Equal(1, completed);

        // After the first spin ends, a spin with the same key A is refused, and so is index 10
        // with a new key B: neither starts the wheel.
        wheel.StartSpinToResult(5, "A");
        Assert.False(wheel.IsSpinning());
        wheel.StartSpinToResult(10, "B");
        Assert.False(wheel.IsSpinning());

        // The call for 6 comes while the spin to 4 runs and is dropped, so the wheel stops at
        // resultAngles[4] and the completed event fires once more, making 2.
        wheel.StartSpinToResult(4, "B");
        wheel.StartSpinToResult(6, "C");
        Assert.True(EngineHost.RunUntil(() => !wheel.IsSpinning(), 2));
        Assert.Equal(wheel.resultAngles[4], wheel.wheelTransform.localEulerAngles.z);
        Assert.Equal(2, completed);
    }

    [Fact]
    public void CenterReelScrollsTheStripThenShowsTheResultSprite()
    {
        EngineHost.Step();
        CenterReelController reel = Find<CenterReelController>("centerReelController");
        Transform strip = reel.centerReelStripObject.transform;
        GameObject result = reel.centerResultSprite.gameObject;
        // 1.2 s is longer than the 0.2 s checked below, so the strip is still shown and moving
        // then.
        reel.spinDuration = 1.2f;

        reel.StartSpin(7, true);
        Assert.True(strip.gameObject.activeSelf);
        Assert.False(result.activeSelf);
        EngineHost.RunFor(0.2f);
        Assert.True(strip.localPosition.x < 0f);

        // When the spin ends, the strip is hidden and the result object shows the sprite for index
        // 7.
        Assert.True(EngineHost.RunUntil(() => result.activeSelf, 2));
        Assert.False(strip.gameObject.activeSelf);
        Assert.Same(reel.resultSprites[7], reel.centerResultSprite.sprite);
        // It wraps every itemCount * itemSpacing.
        Assert.InRange(strip.localPosition.x, -7f, 0f);
    }

    [Fact]
    public void ReelStripIsLaidOutOnStartAndByArrange()
    {
        // Found before the first Step, so the layout checked is the one that Start makes.
        ReelStripAutoLayout strip = Find<ReelStripAutoLayout>("centerReelStrip");
        EngineHost.Step();
        // x equals the child's index times itemSpacing: index 3 gives 3 here, and after
        // itemSpacing is set to 2, Arrange gives 3 × 2 = 6.
        Assert.Equal(3f, strip.transform.GetChild(3).localPosition.x);

        strip.itemSpacing = 2f;
        strip.Arrange();
        Assert.Equal(6f, strip.transform.GetChild(3).localPosition.x);
    }

    [Fact]
    public void CountdownTextCountsWholeSecondsDownToZero()
    {
        CountdownTimer countdown = Find<CountdownTimer>("countdownText");
        // Set before the frame that runs Start. The test expects 1.5 seconds to show as "2", whole
        // seconds rounded up, and the count to stay at "0" rather than go below it.
        countdown.totalTime = 1.5f;
        EngineHost.Step();
        Assert.Equal("2", countdown.timerText.text);
        Assert.True(EngineHost.RunUntil(() => countdown.timerText.text == "0", 3));
        EngineHost.RunFor(0.2f);
        Assert.Equal("0", countdown.timerText.text);
    }

    [Fact]
    public void TimerBlinksAndBeepsAtSixOrLessAndHidesAtZero()
    {
        EngineHost.Step();
        TimerBlinkEffect blink = Find<TimerBlinkEffect>("timerBlinkEffect");
        GameObject image = blink.timerImage.gameObject;
        AudioSource sfx = SoundManager.Instance.sfxSource;
        // A 0.1 s interval lets the image turn on and off within the 1-second waits.
        blink.blinkInterval = 0.1f;

        // At 7 nothing happens; at 6 a beep starts and the image blinks; at 0 the image stays
        // hidden for the whole 0.3 s wait.
        blink.UpdateTimer(7);
        Assert.False(image.activeSelf);
        Assert.False(sfx.isPlaying);

        blink.UpdateTimer(6);
        Assert.True(sfx.isPlaying);
        Assert.True(EngineHost.RunUntil(() => image.activeSelf, 1));
        Assert.True(EngineHost.RunUntil(() => !image.activeSelf, 1));

        blink.UpdateTimer(0);
        Assert.False(EngineHost.RunUntil(() => image.activeSelf, 0.3f));
    }

    [Fact]
    public void TwoFrameImageAlternatesItsFrames()
    {
        TwoFrameUIImageAnim anim = Find<TwoFrameUIImageAnim>("twoFrameImage");
        Image image = Find<Image>("twoFrameImage");
        EngineHost.Step();
        // After Start the image shows frame1, then switches to frame2 and back, each within a
        // second.
        Assert.Same(anim.frame1, image.sprite);
        Assert.True(EngineHost.RunUntil(() => image.sprite == anim.frame2, 1));
        Assert.True(EngineHost.RunUntil(() => image.sprite == anim.frame1, 1));
    }

    [Fact]
    public void SecondSoundManagerDestroysItself()
    {
        // Instance is the SoundManager that the scene built; the second one destroys itself and
        // the first stays the Instance.
        SoundManager first = SoundManager.Instance;
        SoundManager second = new GameObject("SoundManager2").AddComponent<SoundManager>();
        Assert.True(second == null);
        Assert.Same(first, SoundManager.Instance);
        Assert.True(first != null);
    }
}
