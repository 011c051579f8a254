/*
 * Blinks a timer image in the last six seconds. UpdateTimer receives the remaining seconds, turns
 * blinking on and plays a beep for values 1 to 6, and hides the image otherwise. Update toggles
 * the image on and off every blinkInterval while blinking is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerBlinkEffect : MonoBehaviour
{
    public Image timerImage;
    public float blinkInterval = 0.5f;

    private float blinkTimer = 0f;
    private bool blinking = false;
    private bool blinkState = true;

    public void UpdateTimer(int seconds)
    {
        if (timerImage == null)
            return;

        if (seconds <= 0)
        {
            timerImage.gameObject.SetActive(false);
            blinking = false;
            return;
        }

        if (seconds <= 6)
        {
            blinking = true;
            // Plays a beep on each call in the 1 to 6 range.
            SoundManager.Instance.PlayCountdownBeep();
        }
        else
        {
            blinking = false;
            timerImage.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (!blinking || timerImage == null)
            return;

        blinkTimer += Time.deltaTime;

        if (blinkTimer >= blinkInterval)
        {
            blinkTimer = 0f;
            blinkState = !blinkState;

            timerImage.gameObject.SetActive(blinkState);
        }
    }
}
