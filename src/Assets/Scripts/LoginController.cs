/*
 * Sends the typed login and password as a JSON POST to a configurable endpoint. On a successful
 * reply it stores the token and user fields in PlayerPrefs and loads the lobby. The three
 * serializable classes mirror the request and response bodies for JsonUtility. isLoading and
 * SetInteractable lock the form while a request is in flight. Start restores remembered
 * credentials before wiring the buttons, and the close button plays a sound, waits, then quits.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



/// <summary>
/// Field names must match the JSON keys exactly, because JsonUtility maps values by field name.
/// </summary>
[Serializable]
public class LoginRequestData
{
    public string login;
    public string password;
}

[Serializable]
public class LoginResponseData
{
    /// <summary>
    /// Only this flag decides success. A reply that parses but has status false shows its message
    /// instead.
    /// </summary>
    public bool status;
    public string message;
    public string token;
    public LoginUserData user;
}

[Serializable]
public class LoginUserData
{
    public int id;
    public string name;
    public string username;
    public string mobile;
    public string email;
    public string role;
    public string status;
    public string start_date;
    public string expire_date;
    public string status_message;
    public bool can_login;
    /// <summary>
    /// Stored as 1 or 0 under auth_can_play, the only flag the lobby reads to enable the game.
    /// </summary>
    public bool can_play;
}

public class LoginController : MonoBehaviour
{
    [Header("UI References")]
    public InputField inputUser;
    public InputField inputPassword;
    public Toggle chkRemember;
    public Button btnLogin;
    public Button btnClose;
    public Text txtMessage;

    [Header("Config")]
    public string loginApiUrl = "https://portal.example/api/auth/login";
    public string lobbySceneName = "LobbyScene";

    /// <summary>
    /// True for the whole of LoginRequest. OnClickLogin returns early while it is set, so a second
    /// click cannot start a parallel request.
    /// </summary>
    private bool isLoading = false;

    void Start()
    {
        LoadRememberedLogin();

        if (btnLogin != null)
        {
            btnLogin.onClick.AddListener(OnClickLogin);
        }

        if (btnClose != null)
        {
            btnClose.onClick.AddListener(OnClickClose);
        }

        SetMessage("");
    }

    public void OnClickLogin()
    {
        if (isLoading) return;

        // Only the login is trimmed. The password is sent as typed, so leading or trailing spaces
        // in it count.
        string loginValue = inputUser != null ? inputUser.text.Trim() : "";
        string password = inputPassword != null ? inputPassword.text : "";

        // Both empty checks run before any request, so an empty field never reaches the server.
        if (string.IsNullOrEmpty(loginValue))
        {
            SetMessage("Please enter username/mobile/email.");
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            SetMessage("Please enter password.");
            return;
        }

        StartCoroutine(LoginRequest(loginValue, password));
    }

    IEnumerator LoginRequest(string loginValue, string password)
    {
        isLoading = true;
        SetInteractable(false);
        SetMessage("Please wait...");

        LoginRequestData reqData = new LoginRequestData();
        reqData.login = loginValue;
        reqData.password = password;

        string json = JsonUtility.ToJson(reqData);

        using (UnityWebRequest request = new UnityWebRequest(loginApiUrl, "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();

            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("Accept", "application/json");

            // Yields until the request completes. Execution resumes here with either an error flag
            // set or the reply body in the buffer.
            yield return request.SendWebRequest();

            // Any transport failure or HTTP error status lands here. The server's body only goes
            // to the log, and the user sees a generic message.
            if (request.isNetworkError || request.isHttpError)
            {
                string errorBody = request.downloadHandler != null ? request.downloadHandler.text : "";

                SetMessage("Login failed.");
                Debug.LogError("Login Error: " + request.error);
                Debug.LogError("Response Code: " + request.responseCode);
                Debug.LogError("Error Body: " + errorBody);
            }
            else
            {
                string responseText = request.downloadHandler.text;

                Debug.Log("Login Response received (" + responseText.Length + " chars).");

                LoginResponseData response = null;

                try
                {
                    // A body that does not parse leaves response null, which is handled by the
                    // not-successful branch below.
                    response = JsonUtility.FromJson<LoginResponseData>(responseText);
                }
                catch
                {
                    SetMessage("Invalid server response.");
                }

                if (response != null && response.status)
                {
                    SaveLoginData(response, loginValue, password);

                    SetMessage("Login success...");
                    // The short wait lets the success message render before the scene changes.
                    yield return new WaitForSeconds(0.2f);

                    SceneManager.LoadScene(lobbySceneName);
                }
                else
                {
                    // Falls back to generic text when the reply has no message, for example status
                    // false with an empty message.
                    string msg = "Login failed.";

                    if (response != null && !string.IsNullOrEmpty(response.message))
                    {
                        msg = response.message;
                    }

                    SetMessage(msg);
                }
            }
        }

        // Runs on every path, including success, because LoadScene does not switch scenes until
        // the next frame.
        isLoading = false;
        SetInteractable(true);
    }

    void SaveLoginData(LoginResponseData response, string loginValue, string password)
    {
        // Every string is written as "" in place of null, so readers such as the lobby get a plain
        // string back.
        PlayerPrefs.SetString("auth_token", response.token == null ? "" : response.token);

        // With no user object, only the token is written, and user keys from an earlier login keep
        // their old values.
        if (response.user != null)
        {
            PlayerPrefs.SetString("auth_user_id", response.user.id.ToString());
            PlayerPrefs.SetString("auth_name", response.user.name == null ? "" : response.user.name);
            PlayerPrefs.SetString("auth_username", response.user.username == null ? "" : response.user.username);
            PlayerPrefs.SetString("auth_mobile", response.user.mobile == null ? "" : response.user.mobile);
            PlayerPrefs.SetString("auth_email", response.user.email == null ? "" : response.user.email);
            PlayerPrefs.SetString("auth_role", response.user.role == null ? "" : response.user.role);
            PlayerPrefs.SetString("auth_status", response.user.status == null ? "" : response.user.status);
            PlayerPrefs.SetString("auth_start_date", response.user.start_date == null ? "" : response.user.start_date);
            PlayerPrefs.SetString("auth_expire_date", response.user.expire_date == null ? "" : response.user.expire_date);
            PlayerPrefs.SetString("auth_status_message", response.user.status_message == null ? "" : response.user.status_message);

            PlayerPrefs.SetInt("auth_can_login", response.user.can_login ? 1 : 0);
            PlayerPrefs.SetInt("auth_can_play", response.user.can_play ? 1 : 0);
        }

        // With Remember on, the login and password are stored exactly as entered, for
        // LoadRememberedLogin to refill next time. Otherwise the stored pair is removed.
        if (chkRemember != null && chkRemember.isOn)
        {
            PlayerPrefs.SetInt("remember_login", 1);
            PlayerPrefs.SetString("remember_user", loginValue);
            PlayerPrefs.SetString("remember_password", password);
        }
        else
        {
            PlayerPrefs.SetInt("remember_login", 0);
            PlayerPrefs.DeleteKey("remember_user");
            PlayerPrefs.DeleteKey("remember_password");
        }

        // Writes all the keys above to disk now rather than when the application quits.
        PlayerPrefs.Save();
    }

    void LoadRememberedLogin()
    {
        // This key is written only by SaveLoginData after a successful login.
        int remember = PlayerPrefs.GetInt("remember_login", 0);

        if (remember == 1)
        {
            if (chkRemember != null)
            {
                chkRemember.isOn = true;
            }

            if (inputUser != null)
            {
                inputUser.text = PlayerPrefs.GetString("remember_user", "");
            }

            if (inputPassword != null)
            {
                inputPassword.text = PlayerPrefs.GetString("remember_password", "");
            }
        }
        else
        {
            if (chkRemember != null)
            {
                chkRemember.isOn = true;
            }
        }
    }

    /// <summary>
    /// Locks or unlocks every form control together. Each reference is checked because any of them
    /// may be unassigned in the Inspector.
    /// </summary>
    void SetInteractable(bool value)
    {
        if (inputUser != null)
        {
            inputUser.interactable = value;
        }

        if (inputPassword != null)
        {
            inputPassword.interactable = value;
        }

        if (chkRemember != null)
        {
            chkRemember.interactable = value;
        }

        if (btnLogin != null)
        {
            btnLogin.interactable = value;
        }

        if (btnClose != null)
        {
            btnClose.interactable = value;
        }
    }

    void SetMessage(string msg)
    {
        if (txtMessage != null)
        {
            txtMessage.text = msg;
        }
    }

    public void OnClickClose()
    {
        StartCoroutine(CloseButtonClick());
    }

    /// <summary>
    /// Uses the same close-sound wait as the lobby buttons: the clip length when a clip is set,
    /// otherwise 0.3 seconds.
    /// </summary>
    IEnumerator CloseButtonClick()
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

        // Application.Quit has no effect when running inside the Editor.
        Application.Quit();

    }

}
