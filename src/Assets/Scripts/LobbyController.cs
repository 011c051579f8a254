/*
 * Shows the signed-in user from values LoginController saved in PlayerPrefs, and enables the game
 * button only when the stored play flag is 1. Start reads those values once and wires both
 * buttons. Each button runs a coroutine that plays the close sound, waits for it to finish, then
 * changes scene. Logout also clears all PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LobbyController : MonoBehaviour
{
    public Text txtUserId;
    public Button btnFunTargetGame;
    public Button btnLogout;

    public GameObject overlayExpired;

    public string gameSceneName = "SlotGameScene";
    public string loginSceneName = "LoginScene";

    void Start()
    {
        LoadUserInfo();

        btnFunTargetGame.onClick.AddListener(OnClickGame);
        btnLogout.onClick.AddListener(OnClickLogout);
    }

    void LoadUserInfo()
    {
        string username = PlayerPrefs.GetString("auth_username", "");
        // A missing key reads as 0, so a player with no saved login sees the expired overlay and a
        // disabled game button.
        int canPlay = PlayerPrefs.GetInt("auth_can_play", 0);

        txtUserId.text = username;

        if (canPlay == 1)
        {
            overlayExpired.SetActive(false);
            btnFunTargetGame.interactable = true;
        }
        else
        {
            overlayExpired.SetActive(true);
            btnFunTargetGame.interactable = false;
        }
    }

    void OnClickGame()
    {
        // The flag is read again from storage on click rather than trusted from the button state
        // set in Start.
        int canPlay = PlayerPrefs.GetInt("auth_can_play", 0);

        if (canPlay == 1)
        {
            StartCoroutine(StartGameRoutine());
        }
    }

    IEnumerator StartGameRoutine()
    {
        // สั่งเล่นเสียงปิด
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayCloseButton();
        }

        // รอให้เสียงเล่นจบ
        float wait = 0.3f;
        // Waiting for the close clip's full length keeps the scene load from cutting the sound
        // off. When no clip is set, 0.3 seconds is used instead.
        if (SoundManager.Instance != null && SoundManager.Instance.buttonCloseClip != null)
        {
            wait = SoundManager.Instance.buttonCloseClip.length;
        }

        yield return new WaitForSeconds(wait);
        SceneManager.LoadScene(gameSceneName);
    }

    void OnClickLogout()
    {
        StartCoroutine(LogoutRoutine());
    }

    IEnumerator LogoutRoutine()
    {
        // สั่งเล่นเสียงปิด
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayCloseButton();
        }

        // รอให้เสียงเล่นจบ
        float wait = 0.3f;
        if (SoundManager.Instance != null && SoundManager.Instance.buttonCloseClip != null)
        {
            wait = SoundManager.Instance.buttonCloseClip.length;
        }

        yield return new WaitForSeconds(wait);

        // ค่อยล้างข้อมูลและเปลี่ยนหน้า หลังจากเล่นเสียงเสร็จ
        PlayerPrefs.DeleteAll();
        // The DeleteAll just above removes every key, including remember_login and the stored
        // credentials. The login screen therefore opens with empty fields.
        SceneManager.LoadScene(loginSceneName);
    }
}
