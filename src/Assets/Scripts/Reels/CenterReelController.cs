/*
 * Runs a timed spin of a center reel. StartSpin picks a result index, shows the moving strip and
 * passes the index to WorldReelSlider. Update then counts up until spinDuration has passed, and
 * StopAndShowResult hides the strip and shows the static sprite for that index. waitingForStop,
 * timer and targetIndex carry the state between these steps.
 */
using UnityEngine;

public class CenterReelController : MonoBehaviour
{
    [Header("References")]
    public WorldReelSlider worldReelSlider;
    public GameObject centerReelStripObject;
    public SpriteRenderer centerResultSprite;

    [Header("Result Sprites 0-6")]
    public Sprite[] resultSprites;

    [Header("Config")]
    public float spinDuration = 6f;

    private bool waitingForStop = false;
    private float timer = 0f;
    private int targetIndex = 0;
    private bool targetEx = false;

    void Start()
    {
        // At rest the strip is hidden and the result sprite is visible.
        if (centerReelStripObject != null)
        {
            centerReelStripObject.SetActive(false);
        }

        if (centerResultSprite != null)
        {
            centerResultSprite.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (!waitingForStop) return;

        timer += Time.deltaTime;

        if (timer >= spinDuration)
        {
            StopAndShowResult();
        }
    }

    public void StartSpin(int index, bool ex)
    {
        // Only 7 or 8 together with ex true are kept. Every other call gets a random 0 to 6,
        // because the int upper bound of Random.Range is exclusive. For example, (7, true) keeps
        // 7, while (7, false) or (3, true) pick from 0 to 6.
        if (index == 7 || index == 8)
        {
            if (ex)
            {
                targetIndex = index;
            }
            else
            {
                targetIndex = Random.Range(0, 7);
            }
        }
        else
        {
            targetIndex = Random.Range(0, 7);
        }
        targetEx = ex;

        // Resetting here means a StartSpin during a spin restarts the full duration.
        timer = 0f;
        waitingForStop = true;

        if (centerReelStripObject != null)
        {
            centerReelStripObject.SetActive(true);
        }

        if (centerResultSprite != null)
        {
            centerResultSprite.gameObject.SetActive(false);
        }

        if (worldReelSlider != null)
        {
            worldReelSlider.StartSpin(targetIndex);
        }

        print("Ex: " + targetIndex);
        print("Ex Bool : " + targetEx);

    }

    void StopAndShowResult()
    {
        waitingForStop = false;

        if (centerReelStripObject != null)
        {
            centerReelStripObject.SetActive(false);
        }

        if (centerResultSprite != null)
        {
            // An index outside the array leaves the current sprite in place, but the renderer is
            // still shown.
            if (resultSprites != null && targetIndex >= 0 && targetIndex < resultSprites.Length)
            {
                centerResultSprite.sprite = resultSprites[targetIndex];
            }

            centerResultSprite.gameObject.SetActive(true);
            print("Ex Tw: " + targetIndex);
            print("ExBool Tw: " + targetEx);
        }



    }
}
