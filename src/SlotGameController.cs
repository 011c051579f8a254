/*
 * Runs a round-based result screen against one API endpoint. Start reads the saved token and makes
 * a first fetch that only snaps the wheel to the shown result. Update counts down a local timer
 * seeded from the server countdown, prefetches at five seconds left and, at zero, spins with the
 * prefetched reply or fetches again with spinning allowed. It then polls until the server returns
 * a new positive countdown. All requests share isFetching so only one runs at a time,
 * lastDisplaySlotCode keeps a slot code from spinning twice, and history labels wait for the
 * wheel's completion event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;

public class SlotGameController : MonoBehaviour
{
    [Header("API")]
    public string currentResultApiUrl = "https://yourdomain.com/api/agent/result/current";

    [Header("UI")]
    public Text txtUserId;
    public Text txtTimer;
    public Text txtStatus;
    public Button btnClose;
    public GameObject overlayExpired;

    [Header("Timer Effects")]
    public TimerBlinkEffect timerBlinkEffect;

    [Header("Last 10 Results")]
    public Text[] historyTexts; // result_value area

    [Header("Wheel")]
    public WheelSpinner wheelSpinner;
    public CenterReelController centerReelController;

    /// <summary>
    /// Set after the token check in FetchCurrentResult and cleared on each of its later exits;
    /// while true, every other fetch call returns at once.
    /// </summary>
    private bool isFetching = false;
    /// <summary>
    /// Stays false until a reply with data has been handled, and Update does nothing until then.
    /// </summary>
    private bool firstDataLoaded = false;

    /// <summary>
    /// Seconds left in the round, counted down locally; oneSecondTimer collects frame time toward
    /// the next one-second tick.
    /// </summary>
    private int localCountdown = 0;
    private float oneSecondTimer = 0f;

    private string authToken = "";
    private string authUserId = "";

    /// <summary>
    /// Slot code of the result last shown or spun; replies carrying the same code do not spin
    /// again.
    /// </summary>
    private string lastDisplaySlotCode = "";

    /// <summary>
    /// History from the reply that started a spin, held until HandleWheelSpinCompleted applies it.
    /// </summary>
    private SlotResultItem[] pendingHistoryResults;
    private bool waitingHistoryAfterSpin = false;

    [Header("Last 10 Result EX")]
    public Text[] historyExTexts;      // 2x / 4x / none
    public Image[] historyExImages;    // optional image icons
    public Sprite sprite2x;
    public Sprite sprite4x;

    /// <summary>
    /// prefetchRequested limits the five-second prefetch to once per round; the other two hold its
    /// reply until the countdown reaches zero.
    /// </summary>
    private bool prefetchRequested = false;
    private bool prefetchedResultReady = false;
    private SlotCurrentResponse prefetchedResponse;

    /// <summary>
    /// True while FetchUntilTimerStarts polls for the next round; the coroutine handle lets a new
    /// poll stop an old one.
    /// </summary>
    private bool waitingForNextRoundTimer = false;
    private Coroutine nextRoundTimerCoroutine;

    void Start()
    {
        // Read once; with an empty token every fetch stops with "Token missing." and no request is
        // sent.
        authToken = PlayerPrefs.GetString("auth_token", "");
        authUserId = PlayerPrefs.GetString("auth_username", "");

        if (txtUserId != null)
        {
            txtUserId.text = string.IsNullOrEmpty(authUserId) ? "FUN" : "FUN" + authUserId;
        }

        if (btnClose != null)
            btnClose.onClick.AddListener(OnClickClose);

        if (overlayExpired != null)
            overlayExpired.SetActive(false);
        if (wheelSpinner != null)
            wheelSpinner.OnSpinCompleted += HandleWheelSpinCompleted;

        SetStatus("Loading...");

        // allowSpin is false and firstDataLoaded is still false, so this reply only snaps the
        // wheel and fills history.
        StartCoroutine(FetchCurrentResult(false));
    }
    void OnDestroy()
{
    if (wheelSpinner != null)
        wheelSpinner.OnSpinCompleted -= HandleWheelSpinCompleted;
}

    void Update()
    {
        if (!firstDataLoaded)
            return;

        if (localCountdown > 0)
        {
            oneSecondTimer += Time.deltaTime;

            // The timer resets to zero instead of subtracting one, so a frame overshoot is
            // dropped; with frames landing at 1.02 s, each tick starts counting fresh from 0.
            if (oneSecondTimer >= 1f)
            {
                oneSecondTimer = 0f;
                localCountdown--;

                UpdateTimerText(localCountdown);
                if (timerBlinkEffect != null)
                    timerBlinkEffect.UpdateTimer(localCountdown);

                // Fires when the count goes from 6 to 5. If a fetch is already running, the
                // coroutine exits at once, but prefetchRequested stays true, so this round gets no
                // retry.
                if (localCountdown == 5 && !prefetchRequested)
                {
                    prefetchRequested = true;
                    StartCoroutine(FetchCurrentResult(false, true));
                }

                if (localCountdown <= 0)
                {
                    localCountdown = 0;
                    oneSecondTimer = 0f;
                    UpdateTimerText(0);

                    bool spinStarted = false;

                    // The prefetched reply is used only when its display_result carries a
                    // non-empty slot code that differs from the last one shown.
                    if (prefetchedResultReady && prefetchedResponse != null && IsPrefetchedResponseReadyForSpin(prefetchedResponse))
                    {
                        TriggerSpinOnly(prefetchedResponse);
                        spinStarted = true;
                    }

                    if (!spinStarted)
                    {
                        // Otherwise the result is fetched now with spinning allowed;
                        // HandleResponse then decides whether to spin.
                        StartCoroutine(FetchCurrentResult(true, false));
                    }

                    // Cleared so the next round prefetches again and does not reuse this reply.
                    prefetchedResultReady = false;
                    prefetchedResponse = null;
                    prefetchRequested = false;

                    // The server may still report 0 for a while, so polling continues until a
                    // positive countdown arrives.
                    StartWaitingForNextRoundTimer();
                }
            }
        }
    }
    void StartWaitingForNextRoundTimer()
    {
        waitingForNextRoundTimer = true;

        // Only one polling coroutine runs at a time.
        if (nextRoundTimerCoroutine != null)
        {
            StopCoroutine(nextRoundTimerCoroutine);
        }

        nextRoundTimerCoroutine = StartCoroutine(FetchUntilTimerStarts());
    }
    IEnumerator FetchUntilTimerStarts()
    {
        // At most 20 passes with a 0.35 s wait between them, so polling gives up after about 7
        // seconds plus request time even if the countdown stays at 0.
        int safety = 0;

        while (waitingForNextRoundTimer && safety < 20)
        {
            safety++;

            // When another request is in flight, no new one is sent, but the countdown is still
            // checked.
            if (!isFetching)
            {
                // Waits for the request to finish; HandleResponse may set localCountdown from the
                // reply.
                yield return StartCoroutine(FetchCurrentResult(false, false));
            }

            if (localCountdown > 0)
            {
                waitingForNextRoundTimer = false;
                nextRoundTimerCoroutine = null;
                yield break;
            }

            yield return new WaitForSeconds(0.35f);
        }

        waitingForNextRoundTimer = false;
        nextRoundTimerCoroutine = null;
    }

    IEnumerator FetchCurrentResult(bool allowSpin, bool isPrefetch = false)
    {
        // A second concurrent call does nothing and reports nothing to its caller.
        if (isFetching)
            yield break;

        if (string.IsNullOrEmpty(authToken))
        {
            SetStatus("Token missing.");
            yield break;
        }

        isFetching = true;

        using (UnityWebRequest request = UnityWebRequest.Get(currentResultApiUrl))
        {
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Accept", "application/json");
            request.SetRequestHeader("Authorization", "Bearer " + authToken);

            yield return request.SendWebRequest();

            // Network and HTTP failures both log the error, code and body, and leave the current
            // state unchanged.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogError("Slot API Error: " + request.error);
                Debug.LogError("Slot API Code: " + request.responseCode);
                Debug.LogError("Slot API Body: " + request.downloadHandler.text);

                // A failed prefetch stays out of the status text; the zero-countdown path then
                // fetches again.
                if (!isPrefetch)
                    SetStatus("Server error.");

                isFetching = false;
                yield break;
            }

            string json = request.downloadHandler.text;
            Debug.Log("Slot API Response: " + json);

            SlotCurrentResponse response = null;

            try
            {
                // JsonUtility fills public fields by name, and fields missing from the JSON keep
                // their defaults; malformed JSON throws and is caught below.
                response = JsonUtility.FromJson<SlotCurrentResponse>(json);
            }
            catch
            {
                if (!isPrefetch)
                    SetStatus("Invalid response.");

                isFetching = false;
                yield break;
            }

            if (response == null)
            {
                if (!isPrefetch)
                    SetStatus("Empty response.");

                isFetching = false;
                yield break;
            }

            // A prefetched reply is stored but not applied: countdown, overlay and status stay as
            // they are until Update uses it at zero.
            if (isPrefetch)
            {
                prefetchedResponse = response;
                prefetchedResultReady = true;
                Debug.Log("Prefetch result ready.");
            }
            else
            {
                HandleResponse(response, allowSpin);
            }

            isFetching = false;
        }
    }
    /// <summary>
    /// True only when display_result exists, has a non-empty slot code and that code differs from
    /// lastDisplaySlotCode.
    /// </summary>
    bool IsPrefetchedResponseReadyForSpin(SlotCurrentResponse response)
    {
        if (response == null || response.data == null || response.data.display_result == null)
            return false;

        string newSlotCode = response.data.display_result.slot_code;

        if (string.IsNullOrEmpty(newSlotCode))
            return false;

        return newSlotCode != lastDisplaySlotCode;
    }
    /// <summary>
    /// Applies only the spin part of a reply; countdown, overlay and timer are left for the polling
    /// fetches that follow.
    /// </summary>
    void TriggerSpinOnly(SlotCurrentResponse response)
    {
        if (response == null || response.data == null || response.data.display_result == null)
            return;

        string newSlotCode = response.data.display_result.slot_code;
        string exType = string.IsNullOrEmpty(response.data.display_result.result_value_ex)
            ? "Normal"
            : response.data.display_result.result_value_ex;

        int prevResultValue = response.data.display_result.result_value;

        int finalResultValue = prevResultValue;
        bool isExSpin = false;

        // The wheel still receives the raw result_value, while the center reel gets 7 for 2x or 8
        // for 4x; for example, value 3 with "4x" stops the wheel on 3 and calls StartSpin(8,
        // true).
        if (exType == "2x")
        {
            finalResultValue = 7;
            isExSpin = true;
        }
        else if (exType == "4x")
        {
            finalResultValue = 8;
            isExSpin = true;
        }

        if (string.IsNullOrEmpty(newSlotCode))
            return;

        if (newSlotCode == lastDisplaySlotCode)
            return;

        // The code is recorded before spinning, so any later reply with the same code is skipped
        // here and in HandleResponse.
        lastDisplaySlotCode = newSlotCode;
        pendingHistoryResults = response.data.last_results;
        waitingHistoryAfterSpin = true;

        // Wheel and reel animate only when the account can play; the history stays pending either
        // way.
        if (response.can_play)
        {
            if (wheelSpinner != null)
                wheelSpinner.StartSpinToResult(prevResultValue, newSlotCode);

            if (centerReelController != null)
                centerReelController.StartSpin(finalResultValue, isExSpin);
        }

        SetStatus("Spinning...");
    }

    /// <summary>
    /// Applies a full reply: overlay, countdown and timer on every call, plus an instant wheel
    /// setup on the first load or a spin when allowed and the slot code is new.
    /// </summary>
    void HandleResponse(SlotCurrentResponse response, bool allowSpin)
    {
        if (response == null)
        {
            SetStatus("Empty response.");
            return;
        }

        if (response.data == null)
        {
            // Without data the reply changes nothing but the status, so before the first load
            // Update stays idle.
            SetStatus(string.IsNullOrEmpty(response.message) ? "No data found." : response.message);
            return;
        }

        // SLOT CODE / RESULT VALUE

        string prevSlotCode = "";
        string currentSlotCode = "";

        string resultValueEx = "Normal";

        int prevResultValue = 0;
        int currentResultValue = 0;

        // display_result drives the wheel and history; the current slot values are only logged.
        if (response.data.display_result != null)
        {
            prevSlotCode = response.data.display_result.slot_code;
            resultValueEx = string.IsNullOrEmpty(response.data.display_result.result_value_ex)
                ? "Normal"
                : response.data.display_result.result_value_ex;

            prevResultValue = response.data.display_result.result_value;
        }

        if (response.data.current != null)
        {
            currentSlotCode = response.data.current.slot_code;
            currentResultValue = response.data.current.result_value;
        }

        Debug.Log("Previous SlotCode : " + prevSlotCode);
        Debug.Log("Current SlotCode : " + currentSlotCode);
        Debug.Log("Previous Res : " + prevResultValue);
        Debug.Log("Previous Res Ex : " + resultValueEx);
        Debug.Log("Current Res : " + currentResultValue);
        Debug.Log("API CountDown: " + response.data.countdown);

        if (!response.can_play)
        {
            if (overlayExpired != null)
                overlayExpired.SetActive(true);

            SetStatus(string.IsNullOrEmpty(response.message) ? "Account expired." : response.message);
        }
        else
        {
            if (overlayExpired != null)
                overlayExpired.SetActive(false);
        }

        // Overwritten from the server on every handled reply, including the polling fetches.
        localCountdown = response.data.countdown;
        oneSecondTimer = 0f;

        UpdateTimerText(localCountdown);

        if (timerBlinkEffect != null)
            timerBlinkEffect.UpdateTimer(localCountdown);

        // A positive countdown makes FetchUntilTimerStarts stop polling.
        if (localCountdown > 0)
            waitingForNextRoundTimer = false;

        prefetchRequested = false;

        // FIRST LOAD ONLY
        if (!firstDataLoaded)
        {
            UpdateHistory(response.data.last_results);
            // Recorded so that the first countdown end does not spin this same result again.
            lastDisplaySlotCode = prevSlotCode;

            if (response.data.display_result != null && wheelSpinner != null)
            {
                // Unlike the spin path, the wheel itself is set to 7 for 2x or 8 for 4x here, not
                // to result_value.
                int centerResultValue = prevResultValue;

                if (resultValueEx == "2x")
                {
                    centerResultValue = 7;
                }
                else if (resultValueEx == "4x")
                {
                    centerResultValue = 8;
                }

                wheelSpinner.SetWheelInstantToResult(centerResultValue, prevSlotCode);
            }

            firstDataLoaded = true;
            SetStatus("Ready");

            Debug.Log("First fetch loaded. No spin.");
            return;
        }

        int finalResultValue = prevResultValue;
        bool isExSpin = false;

        if (resultValueEx == "2x")
        {
            finalResultValue = 7;
            isExSpin = true;
        }
        else if (resultValueEx == "4x")
        {
            finalResultValue = 8;
            isExSpin = true;
        }

        // Polling and the first fetch pass allowSpin as false, so they only refresh the display
        // and status.
        if (allowSpin && !string.IsNullOrEmpty(prevSlotCode) && prevSlotCode != lastDisplaySlotCode)
        {
            lastDisplaySlotCode = prevSlotCode;
            pendingHistoryResults = response.data.last_results;
            waitingHistoryAfterSpin = true;

            if (response.can_play)
            {
                if (wheelSpinner != null)
                    wheelSpinner.StartSpinToResult(prevResultValue, prevSlotCode);

                if (centerReelController != null)
                    centerReelController.StartSpin(finalResultValue, isExSpin);
            }

            SetStatus("Spinning...");
        }
        else
        {
            SetStatus("Ready");
        }
    }

    /// <summary>
    /// Called through the wheel's OnSpinCompleted event; the pending history is applied once and
    /// then cleared.
    /// </summary>
    void HandleWheelSpinCompleted()
    {
        if (waitingHistoryAfterSpin)
        {
            waitingHistoryAfterSpin = false;

            if (pendingHistoryResults != null)
            {
                UpdateHistory(pendingHistoryResults);
                pendingHistoryResults = null;
            }
        }

        SetStatus("Ready");
    }

    /// <summary>
    /// The "00" format pads to two digits: 5 shows "05", while 120 stays "120". Negative values
    /// show "00", and with no timer label the blink effect is not updated here.
    /// </summary>
    void UpdateTimerText(int seconds)
    {
        if (txtTimer == null) return;
        if (seconds < 0) seconds = 0;

        txtTimer.text = seconds.ToString("00");

        if (timerBlinkEffect != null)
            timerBlinkEffect.UpdateTimer(seconds);
    }

    /// <summary>
    /// Every slot is reset first ("-", empty text, hidden icon), so labels beyond the number of
    /// results stay blank.
    /// </summary>
    void UpdateHistory(SlotResultItem[] lastResults)
    {
        if (historyTexts != null)
        {
            for (int i = 0; i < historyTexts.Length; i++)
            {
                if (historyTexts[i] != null)
                    historyTexts[i].text = "-";
            }
        }

        if (historyExTexts != null)
        {
            for (int i = 0; i < historyExTexts.Length; i++)
            {
                if (historyExTexts[i] != null)
                    historyExTexts[i].text = "";
            }
        }

        if (historyExImages != null)
        {
            for (int i = 0; i < historyExImages.Length; i++)
            {
                if (historyExImages[i] != null)
                    historyExImages[i].gameObject.SetActive(false);
            }
        }

        if (lastResults == null)
            return;

        // The count is capped by the number of value labels; extra results are not shown.
        int count = Mathf.Min(lastResults.Length, historyTexts.Length);

        for (int i = 0; i < count; i++)
        {
            // With 10 results and 10 labels, label 0 gets lastResults[9] and label 9 gets
            // lastResults[0].
            SlotResultItem item = lastResults[count - 1 - i];

            if (historyTexts != null && i < historyTexts.Length && historyTexts[i] != null)
            {
                historyTexts[i].text = item.result_value.ToString();
            }

            string exType = item.result_value_ex;

            if (string.IsNullOrEmpty(exType) || exType == "Normal")
            {
                if (historyExTexts != null && i < historyExTexts.Length && historyExTexts[i] != null)
                    historyExTexts[i].text = "Normal";

                if (historyExImages != null && i < historyExImages.Length && historyExImages[i] != null)
                    historyExImages[i].gameObject.SetActive(false);
            }
            else
            {
                if (historyExTexts != null && i < historyExTexts.Length && historyExTexts[i] != null)
                    historyExTexts[i].text = "";

                if (historyExImages != null && i < historyExImages.Length && historyExImages[i] != null)
                {
                    historyExImages[i].gameObject.SetActive(true);

                    // 2x and 4x show an icon. Any other non-empty value hides the icon and prints
                    // the raw text, but only when an image slot exists for that index.
                    if (exType == "2x")
                    {
                        historyExImages[i].sprite = sprite2x;
                    }
                    else if (exType == "4x")
                    {
                        historyExImages[i].sprite = sprite4x;
                    }
                    else
                    {
                        historyExImages[i].gameObject.SetActive(false);

                        if (historyExTexts != null && i < historyExTexts.Length && historyExTexts[i] != null)
                            historyExTexts[i].text = exType;
                    }
                }
            }
        }
    }

    void SetStatus(string msg)
    {
        if (txtStatus != null)
            txtStatus.text = msg;
    }

    public void OnClickClose()
    {
        StartCoroutine(CloseButtonClick());
    }
    /// <summary>
    /// Waits for the close sound's length (0.3 s when no clip is known) before quitting, so the
    /// sound can finish.
    /// </summary>
    IEnumerator CloseButtonClick()
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayCloseButton();
        }

        float waitTime = 0.3f;

        if (SoundManager.Instance != null &&
            SoundManager.Instance.buttonCloseClip != null)
        {
            waitTime = SoundManager.Instance.buttonCloseClip.length;
        }

        yield return new WaitForSeconds(waitTime);

        Application.Quit();
    }
}
