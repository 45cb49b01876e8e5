/*
 * Fetches the player's wallet from a server when the scene starts and shows it with the player's
 * name and id. LiveWallet sends the saved token as a JSON POST body. On a reply with status 1 it
 * saves the wallet and win amount into PlayerPrefs. UpdateWallet then reads them back, so the
 * label always shows the last saved values. Open_kholo only switches to the Game scene.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class Home : MonoBehaviour
{
    [Header("UI")]
    public TextMeshProUGUI user_idText;
    public TextMeshProUGUI walletText;


    void Start()
    {
        // The request runs as a coroutine, so the labels change only after a reply, and only if
        // that reply succeeds.
        GetLiveWallet();
    }


    public void Open_kholo()
    {
        SceneManager.LoadScene("Game");
    }
    public void GetLiveWallet()
    {
        StartCoroutine(LiveWallet());
    }

    IEnumerator LiveWallet()
    {
        string userToken = PlayerPrefs.GetString("user_token", "");
        // The endpoint name is appended straight onto this base with no separator added.
        string url = Login.Baseurl;

        TodayRequest1 reqData = new TodayRequest1
        {
            verToken = userToken
        };

        string json = JsonUtility.ToJson(reqData);
        byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

        Debug.Log("Request => " + url + "livewalletdata");

        using UnityWebRequest www = new UnityWebRequest(url + "livewalletdata", "POST");
        www.uploadHandler = new UploadHandlerRaw(bodyRaw);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");

        // The coroutine waits here until the request finishes. On failure nothing is saved, and
        // any values shown earlier stay on screen.
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("API Error: " + www.error);
            yield break;
        }

        Debug.Log("Response: " + www.downloadHandler.text);
        // JsonUtility matches fields by exact, case-sensitive name, so the reply key must be
        // spelled "WinAmount" for it to be read.
        WalletResponse res = JsonUtility.FromJson<WalletResponse>(www.downloadHandler.text);

        if (res != null && res.status == 1)
        {
            // Values are kept in PlayerPrefs rather than in fields, because UpdateWallet reads
            // them from there.
            PlayerPrefs.SetFloat("user_wallet", (float)res.wallet);
            PlayerPrefs.SetFloat("winamount", res.WinAmount);
            UpdateWallet();
        }
        else
        {
            Debug.LogWarning("Invalid response");
        }
    }
    public void UpdateWallet()
    {

        int userId = PlayerPrefs.GetInt("user_id", 0);
        float wallet = PlayerPrefs.GetFloat("user_wallet", 0.0f);
        float winAmount = PlayerPrefs.GetFloat("winamount", 0.0f);

        string name = PlayerPrefs.GetString("user_name", "Guest");
        user_idText.text = name + " (" + userId.ToString() + ")";
        // Shows the sum of the two amounts with two decimals: a wallet of 120.5 and winnings of 30
        // give "150.50". Unsaved keys default to 0, giving "0.00".
        walletText.text = ((wallet + winAmount)).ToString("0.00");

    }

    /// <summary>
    /// Serialises as {"verToken":"..."}, with an empty string when no token was saved.
    /// </summary>
    [System.Serializable]
    public class TodayRequest1
    {
        public string verToken;
    }

    [System.Serializable]
    public class WalletResponse
    {
        public int status;
        public float wallet;
        public float bonus;
        public float WinAmount;
        public float pool;
    }

}
