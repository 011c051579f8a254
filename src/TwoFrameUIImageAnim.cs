/*
 * Swaps the Image on the same GameObject between two sprites every frameInterval seconds, starting
 * on frame1. Nothing changes if the Image or either sprite is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwoFrameUIImageAnim : MonoBehaviour
{
    public Sprite frame1;
    public Sprite frame2;
    public float frameInterval = 0.2f;

    private Image img;
    private float timer = 0f;
    private bool showFirst = true;

    void Awake()
    {
        img = GetComponent<Image>();
    }

    void Start()
    {
        if (img != null && frame1 != null)
        {
            img.sprite = frame1;
        }
    }

    void Update()
    {
        if (img == null || frame1 == null || frame2 == null)
            return;

        timer += Time.deltaTime;

        if (timer >= frameInterval)
        {
            // Resetting to zero drops the overshoot, so each frame lasts at least frameInterval.
            timer = 0f;
            showFirst = !showFirst;

            img.sprite = showFirst ? frame1 : frame2;
        }
    }
}
