/*
 * Scrolls a strip to the left while spinning, fast at first and slow for the last slowDownTime
 * seconds. The position wraps by one set width so the strip loops. StartSpin clamps and stores
 * stopIndex and restarts the timer, and the strip stops wherever it is at totalDuration.
 */
using UnityEngine;

public class WorldReelSlider : MonoBehaviour
{
    public Transform strip;

    public int itemCount = 7;
    public float itemSpacing = 1f;

    public float fastSpeed = 8f;
    public float slowSpeed = 2.5f;

    public float totalDuration = 7f;
    public float slowDownTime = 1.2f;

    public int stopIndex = 0;

    private float singleSetWidth;
    private float timer = 0f;

    private bool spinning = false;
    private bool slowingDown = false;

    void Awake()
    {
        // Width of one set of items; with the defaults this is 7 × 1 = 7 units.
        singleSetWidth = itemCount * itemSpacing;
    }

    void Update()
    {
        if (!spinning || strip == null)
            return;

        timer += Time.deltaTime;

        float speed = slowingDown ? slowSpeed : fastSpeed;

        Vector3 pos = strip.localPosition;
        pos.x -= speed * Time.deltaTime;

        // Wraps by one set width; with a width of 7, x = -7.1 becomes -0.1.
        if (pos.x <= -singleSetWidth)
        {
            pos.x += singleSetWidth;
        }

        strip.localPosition = pos;

        // after normal spin time, start slowdown
        if (!slowingDown && timer >= (totalDuration - slowDownTime))
        {
            slowingDown = true;
        }

        // stop
        if (timer >= totalDuration)
        {
            spinning = false;
            slowingDown = false;
        }
    }

    public void StartSpin(int targetIndex)
    {
        // With itemCount 7, a target of 9 is stored as 6 and -2 as 0.
        stopIndex = Mathf.Clamp(targetIndex, 0, itemCount - 1);
        timer = 0f;
        spinning = true;
        slowingDown = false;
    }

    public bool IsSpinning()
    {
        return spinning;
    }
}
