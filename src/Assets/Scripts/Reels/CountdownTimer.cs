/*
 * Counts down from totalTime every frame and shows the remaining whole seconds in timerText,
 * holding at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountdownTimer : MonoBehaviour
{
    public Text timerText;
    public float totalTime = 20f;

    private float currentTime;
    private int lastPlayedSecond = -1;

    void Start()
    {
        currentTime = totalTime;
    }

    void Update()
    {
        currentTime -= Time.deltaTime;

        if (currentTime < 0)
            currentTime = 0;

        // Rounding up shows 20 at the start and keeps showing 1 until time fully runs out. For
        // example, 0.3 seconds left shows 1.
        int seconds = Mathf.CeilToInt(currentTime);

        // อัปเดตตัวเลข
        timerText.text = seconds.ToString();

        if (seconds <= 5 && seconds >= 0)
        {
            if (seconds != lastPlayedSecond)
            {
                lastPlayedSecond = seconds;
            }
        }
    }
}
