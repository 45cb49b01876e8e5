/*
 * Validates mobile and password, posts them with the app version to the login endpoint and, on
 * success, stores the session in PlayerPrefs and opens the Lobby scene. The static Baseurl is the
 * prefix the other scripts append their endpoints to, and the user_token saved here is what they
 * send. A status of 9 shows DownloadScreen instead, and downloadapp opens downloadapk under
 * Baseurl.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class Login : MonoBehaviour
{
    [Header("UI")]
    public TMP_InputField mobile;
    public TMP_InputField password;
    public TextMeshProUGUI errorText;
    public string version = "a4";
    public GameObject DownloadScreen;

    /// <summary>
    /// Every endpoint URL in these scripts is this value plus a path, so it must keep its trailing
    /// slash.
    /// </summary>
    public static string Baseurl = "https://game-server.example/";
    public string downloadapk = "SabKheloSabJeeto.apk";
    /// <summary>
    /// Only logs when a token is saved; it does not skip the login screen.
    /// </summary>
    void Start()
    {
        if (PlayerPrefs.HasKey("user_token"))
        {
            Debug.Log("Auto-login with saved token available");

        }
    }



    public void downloadapp()
    {
        Application.OpenURL(Baseurl + downloadapk);
    }






    /// <summary>
    /// The error text is cleared first so an old message does not linger. The mobile field needs at
    /// least 5 characters, so "1234" is refused, and the password may be any non-empty text.
    /// </summary>
    public void LoginHand()
    {
        errorText.text = "";
        if (string.IsNullOrEmpty(mobile.text) || mobile.text.Length < 5)
        {
            errorText.text = "Mobile must be at least 5 characters.";
            return;
        }

        if (string.IsNullOrEmpty(password.text))
        {
            errorText.text = "Password cannot be empty.";
            return;
        }


        Debug.Log("Login Valid: " + mobile.text);

        // Start the network request
        StartCoroutine(LoginAPI(mobile.text, password.text, version));
    }





    [System.Serializable]
    public class LoginRequest
    {
        public string mobile;
        public string password;
        public string version;
    }


    /// <summary>
    /// Parsed with JsonUtility, so field names must match the JSON keys; ReData carries the
    /// profile, balances and the session token in vertoken.
    /// </summary>
    [System.Serializable]
    public class LoginResponse
    {
        public int status;
        public ReData ReData;
        public string message;
    }

    [System.Serializable]
    public class ReData
    {
        public string message;
        public int userid;
        public string name;
        public string mobile;
        public string image;
        public string email;
        public float wallet;
        public float roiwallet;
        public float bonus;
        public float winamount;
        public string promocode;
        public int freespin;
        public int spinfreelimit;
        public string vertoken;
        public string adminmobile;
        public string telegram;
        public string whatsapp;
        public int withlimitMax;
        public string claim_close;
        public string claim_open;
        public int usdtLimitMax;

    }

    IEnumerator LoginAPI(string mobile, string password, string version)
    {
        LoginRequest data = new LoginRequest
        {
            mobile = mobile,
            password = password,
            version = version
        };

        string json = JsonUtility.ToJson(data);
        Debug.Log("Sending login request to " + Login.Baseurl);
        using (UnityWebRequest www = new UnityWebRequest(Login.Baseurl + "Ulogin", "POST"))
        {
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {

                Debug.Log("Response: " + www.downloadHandler.text);

                try
                {
                    LoginResponse response = JsonUtility.FromJson<LoginResponse>(www.downloadHandler.text);
                    // ReData must be present even for a failed status; otherwise the generic
                    // invalid-response text replaces the server's message.
                    if (response != null && response.ReData != null)
                    {
                        // Status 9 is checked before 1 and ends the coroutine with DownloadScreen
                        // shown and nothing saved.
                        if (response.status == 9)
                        {
                            DownloadScreen.SetActive(true);
                            yield break;
                        }
                        if (response.status == 1)
                        {



                            // Token stored in this variable
                            string token = response.ReData.vertoken;
                            Debug.Log("Login token received");
                            float walletAmount = response.ReData.wallet;
                            float winningAmount = response.ReData.winamount;

                            // Other scripts read these keys back: user_token by the betting,
                            // password and deposit scripts, and user_wallet is rewritten after
                            // each accepted bet.
                            PlayerPrefs.SetString("user_token", token);
                            PlayerPrefs.SetInt("user_id", response.ReData.userid);
                            PlayerPrefs.SetFloat("user_wallet", walletAmount);
                            PlayerPrefs.SetFloat("winamount", winningAmount);
                            PlayerPrefs.SetString("user_name", response.ReData.name);
                            PlayerPrefs.SetString("user_mobile", response.ReData.mobile);
                            PlayerPrefs.SetString("claim_open", response.ReData.claim_open);
                            PlayerPrefs.SetString("claim_close", response.ReData.claim_close);
                            PlayerPrefs.Save();
                            errorText.text = "Login Successful. Welcome " + response.ReData.name;
                            SceneManager.LoadScene("Lobby");
                        }
                        else
                        {
                            errorText.text = response.message;
                        }
                    }
                    else
                    {
                        errorText.text = "Invalid response from server.";
                    }
                }
                catch (System.Exception e)
                {
                    // A malformed body makes FromJson throw; catching it shows a message instead
                    // of ending the coroutine with an exception.
                    Debug.LogError("JSON parse error: " + e.Message);
                    errorText.text = "Invalid server response.";
                }
            }
            else
            {
                // Network failures and non-success HTTP codes show Unity's error text to the user.
                Debug.LogError("Error: " + www.error);
                errorText.text = "Login failed: " + www.error;
            }
        }
    }
}
