/*
 * Fetches the day's commission and winner figure, and claims winnings, through JSON POSTs to
 * Login.Baseurl plus an endpoint name. Each request carries the token stored under "user_token" in
 * PlayerPrefs. Start hooks the dropdown and shows or hides the claim UI according to the stored
 * claim window. Each dropdown change sends the selected index as a filter and refreshes the
 * labels. CallTakeClaim posts the token, saves the returned wallet and win amount to PlayerPrefs,
 * and asks the scene's Home to refresh its wallet.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

[Serializable]
public class TodayRequest
{
    public string token;
    /// <summary>
    /// JsonUtility writes fields by name, so this value goes out under the key "Fillter" and holds
    /// the dropdown index.
    /// </summary>
    public int Fillter;
}


[Serializable]
public class TodayResponse
{
    public int status;
    public string date;
    public float winner;
    public float commission;
}
[Serializable]
public class Tokenjson
{
    public string token;
}

[Serializable]
public class ClaimResponse
{
    public int status;
    public float wallet;
    public float winamount;
    public int winner;
    public string message;
}

public class TodayAPI : MonoBehaviour
{

    public TMP_Text commissionText;
    public TMP_Dropdown userDropdown;
    private int Filter = 0;

    public TextMeshProUGUI winner;

    public GameObject HideClaim;

    void Start()
    {
        // The event's own index argument is discarded; OnUserChanged reads userDropdown.value
        // instead.
        userDropdown.onValueChanged.AddListener(_ => OnUserChanged());
        CheckOpenCloseTime();

    }
    public void OnUserChanged()
    {
        Filter = userDropdown.value;

        Debug.Log("Selected Index: " + Filter);
        Debug.Log("Selected Text: " + userDropdown.options[Filter].text);
        GetData();
    }

    void CheckOpenCloseTime()
    {
        // Missing keys default to the whole day, 00:00 to 23:59. Both strings go through
        // TimeSpan.Parse, which throws on malformed text.
        string openTime = PlayerPrefs.GetString("claim_open", "00:00");
        string closeTime = PlayerPrefs.GetString("claim_close", "23:59");

        TimeSpan current = DateTime.Now.TimeOfDay;
        TimeSpan open = TimeSpan.Parse(openTime);
        TimeSpan close = TimeSpan.Parse(closeTime);

        // Both ends are inclusive and compared within a single day. A window whose open time is
        // later than its close, such as 22:00 to 02:00, therefore never counts as live.
        if (current >= open && current <= close)
        {
           HideClaim.SetActive(true);
            Debug.Log("open time is live");
        }
        else
        {
            HideClaim.SetActive(false);
            Debug.Log("closed");
        }
    }

    public void GetData()
    {
        string token = PlayerPrefs.GetString("user_token", "");

        // Without a token no request is sent, and the label shows why.
        if (string.IsNullOrEmpty(token))
        {
            Debug.Log("❌ Token Missing");
            if (commissionText != null)
                commissionText.text = "Token Missing!";
            return;
        }

        StartCoroutine(GetTodayCommission(token, Filter));
    }

    IEnumerator GetTodayCommission(string token,int Fillter)
    {
         
        string url = Login.Baseurl;
        // 🔥 Proper JSON Generate
        TodayRequest req = new TodayRequest { token = token, Fillter=Fillter };
        string json = JsonUtility.ToJson(req);

        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);

        Debug.Log(url + "todaycomm");
        using (UnityWebRequest www = new UnityWebRequest(url + "todaycomm", "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string response = www.downloadHandler.text;
                Debug.Log("✅ Today API Response: " + response);

                TodayResponse res = JsonUtility.FromJson<TodayResponse>(response);
                Debug.Log(res+ "sd");

                // Only status 1 fills the winner and commission labels. Commission is shown to two
                // decimals, so 12.5 appears as "12.50".
                if (res.status == 1)
                {
                    winner.text = res.winner.ToString();
                    if (commissionText != null)
                        commissionText.text = "Commission: " + res.commission.ToString("0.00");
                }
                else
                {
                    if (commissionText != null)
                        commissionText.text = "No Data";
                }
            }
            else
            {
                Debug.Log("❌ Today API Error: " + www.error);
                if (commissionText != null)
                    commissionText.text = "Error!";
            }
        }
    }

    public void CallTakeClaim()
    {
        StartCoroutine(TakeClaim());
    }

    IEnumerator TakeClaim()
    {
        string token = PlayerPrefs.GetString("user_token", "");
        string url = Login.Baseurl;
        if (string.IsNullOrEmpty(token))
        {
            Debug.Log("Token missing");
            yield break;
        }

        Tokenjson req = new Tokenjson { token = token };
        string jsonData = JsonUtility.ToJson(req);
        byte[] body = System.Text.Encoding.UTF8.GetBytes(jsonData);
        Debug.Log(url + "takeclaim");
        using UnityWebRequest request = new UnityWebRequest(url + "takeclaim");
        request.method = "POST";
        request.uploadHandler = new UploadHandlerRaw(body);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.Log("API Error: " + request.error);
            yield break;
        }

        Debug.Log(request.downloadHandler.text);
        ClaimResponse res = JsonUtility.FromJson<ClaimResponse>(request.downloadHandler.text);

        if (res.status == 1)
        {
            // Wallet and win amount are saved before Home.UpdateWallet is called, so they are
            // already in PlayerPrefs when it runs.
            PlayerPrefs.SetFloat("user_wallet", res.wallet);
            PlayerPrefs.SetFloat("winamount", res.winamount);
            PlayerPrefs.Save();

            Home gm = FindObjectOfType<Home>();

            if (gm != null)
            {
                gm.UpdateWallet();
            }
            else
            {
                Debug.LogError("GameManager NOT found in scene");
            }
            winner.text = res.winner.ToString();
            Debug.Log("Claim Success");
            Debug.Log("Wallet: " + res.wallet);
            Debug.Log("WinAmount: " + res.winamount);
        }
        else
        {
            Debug.Log("Claim Failed: " + res.message);
        }
    }

}
