/*
 * Turns a wheel around its local Z axis to a result's angle, either at once or through a timed,
 * eased spin, and raises OnSpinCompleted when a spin ends. Results index resultAngles, so a value
 * must be between 0 and totalSlots - 1, and the array must hold at least totalSlots entries.
 * isSpinning rejects a new spin while one runs, and lastPlayedSlotCode skips a repeat of the same
 * non-empty slot code.
 */
using System.Collections;
using UnityEngine;

public class WheelSpinner : MonoBehaviour
{
    [Header("Wheel")]
    public Transform wheelTransform;

    [Header("Wheel Setup")]
    public int totalSlots = 10;

    [Tooltip("Result 0 to 9 ke exact stop angles")]
    public float[] resultAngles = new float[]
    {
        0f,     // 0
        35f,    // 1
        72f,    // 2
        108f,   // 3
        145f,   // 4
        180f,   // 5
        216f,   // 6
        252f,   // 7
        287f,   // 8
        324f    // 9
    };

    [Header("Spin Settings")]
    public float spinDuration = 7f;
    /// <summary>
    /// Whole turns added to every spin before it settles on the target.
    /// </summary>
    public int extraFullRotations = 8;

    private bool isSpinning = false;
    private string lastPlayedSlotCode = "";
    public System.Action OnSpinCompleted;
    public void StartSpinToResult(int resultValue, string slotCode)
    {
        if (wheelTransform == null)
        {
            Debug.LogWarning("WheelSpinner: wheelTransform not assigned.");
            return;
        }

        if (resultValue < 0 || resultValue >= totalSlots)
        {
            Debug.LogWarning("WheelSpinner: invalid resultValue " + resultValue);
            return;
        }

        if (resultAngles == null || resultAngles.Length < totalSlots)
        {
            Debug.LogWarning("WheelSpinner: resultAngles not set properly.");
            return;
        }

        if (isSpinning)
        {
            Debug.Log("WheelSpinner: already spinning.");
            return;
        }

        // An empty slot code never blocks a spin.
        if (!string.IsNullOrEmpty(slotCode) && slotCode == lastPlayedSlotCode)
        {
            Debug.Log("WheelSpinner: same slot_code already played. Spin skipped.");
            return;
        }

        lastPlayedSlotCode = slotCode;

        StartCoroutine(SpinRoutine(resultValue));
    }
    public void SetWheelInstantToResult(int resultValue, string slotCode = "")
    {
        if (wheelTransform == null)
        {
            Debug.LogWarning("WheelSpinner: wheelTransform not assigned.");
            return;
        }

        if (resultValue < 0 || resultValue >= totalSlots)
        {
            Debug.LogWarning("WheelSpinner: invalid resultValue " + resultValue);
            return;
        }

        if (resultAngles == null || resultAngles.Length < totalSlots)
        {
            Debug.LogWarning("WheelSpinner: resultAngles not set properly.");
            return;
        }

        float finalAngle = resultAngles[resultValue];

        wheelTransform.localRotation = Quaternion.Euler(0f, 0f, finalAngle);

        // Recording the code here makes a later spin request with the same code get skipped.
        if (!string.IsNullOrEmpty(slotCode))
        {
            lastPlayedSlotCode = slotCode;
        }
    }
    IEnumerator SpinRoutine(int resultValue)
    {
        isSpinning = true;

        SoundManager.Instance.PlayWheel();


        // Unity reports this as 0 to 360, so every spin starts from the wheel's current position.
        float startAngle = wheelTransform.localEulerAngles.z;
        float targetAngle = resultAngles[resultValue];

        // For a target of 72 with 8 extra turns, finalAngle is 72 - 2880 = -2808, so the wheel
        // turns in the negative direction for about eight turns plus the gap to the target.
        float finalAngle = targetAngle - (360f * extraFullRotations);

        float timer = 0f;

        while (timer < spinDuration)
        {
            timer += Time.deltaTime;

            float t = Mathf.Clamp01(timer / spinDuration);

            float eased = EaseOutCubic(t);

            // The eased progress moves the angle quickly at first and slows it toward the end.
            float currentAngle = Mathf.Lerp(startAngle, finalAngle, eased);

            wheelTransform.localRotation = Quaternion.Euler(0f, 0f, currentAngle);

            yield return null;
        }

        // Sets the plain target angle, which is the same orientation as finalAngle, so the next
        // spin starts from it.
        wheelTransform.localRotation = Quaternion.Euler(0f, 0f, targetAngle);

        isSpinning = false;
        if (OnSpinCompleted != null)
            OnSpinCompleted();
    }

    float EaseOutCubic(float t)
    {
        t = Mathf.Clamp01(t);
        // For t = 0.5 the result is 1 - 0.125 = 0.875, so most of the rotation happens in the
        // first half.
        return 1f - Mathf.Pow(1f - t, 3f);
    }

    public bool IsSpinning()
    {
        return isSpinning;
    }
}
