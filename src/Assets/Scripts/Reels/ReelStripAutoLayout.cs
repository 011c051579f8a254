/*
 * Lays out the object's children in a row along local X and resets their rotation and scale. This
 * runs on Start or from the Inspector context menu.
 */
using UnityEngine;

public class ReelStripAutoLayout : MonoBehaviour
{
    [Header("Settings")]
    public float itemSpacing = 1f;

    public bool arrangeOnStart = true;

    void Start()
    {
        if (arrangeOnStart)
        {
            Arrange();
        }
    }

    [ContextMenu("Arrange Now")]
    public void Arrange()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform item = transform.GetChild(i);

            // Child i sits at i × itemSpacing, so a spacing of 1.5 puts the third child at x = 3.
            item.localPosition = new Vector3(
                i * itemSpacing,
                0f,
                0f
            );

            item.localRotation = Quaternion.identity;
            item.localScale = Vector3.one;
        }
    }
}
