/*
 * Loads the user's withdrawal history once, when the component starts. It posts the stored token
 * as JSON and rebuilds the list under WithdrawContainer from the returned rows. The list is
 * refilled only when the response has status 1 and carries data.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;

// -------- RESPONSE MODEL --------
[System.Serializable]
public class WithdrawResponse_
{
    public int status;
    public string message;
    public WithdrawData[] data;
}

[System.Serializable]
public class WithdrawData
{
    public int id;
    public float amount;
    public string type;
}

[System.Serializable]
public class WithdrawRequest_
{
    public string token;
}

public class withdrawHistroy : MonoBehaviour
{
    public Transform WithdrawContainer;  // Scroll View Content
    /// <summary>
    /// Each row prefab needs at least three TextMeshProUGUI components in its hierarchy, in the
    /// order id, amount, type.
    /// </summary>
    public GameObject WithdrawPrefab;    // Withdraw Row Prefab

   


    void Start()
    {
        StartCoroutine(LoadWithdrawHistory());
    }

    IEnumerator LoadWithdrawHistory()
    {
        string token = PlayerPrefs.GetString("user_token", "YOUR_USER_TOKEN");
        string url = Login.Baseurl + "getwhithdrawlshostroy";

        // 🔥 JSON Body Create
        WithdrawRequest_ data = new WithdrawRequest_();
        data.token = token;
        string jsonData = JsonUtility.ToJson(data);

        // API POST Request
        using UnityWebRequest www = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonData);

        www.uploadHandler = new UploadHandlerRaw(bodyRaw);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("❌ Network Error: " + www.error);
            yield break;
        }

        Debug.Log("✅ Response: " + www.downloadHandler.text);

        WithdrawResponse_ response = JsonUtility.FromJson<WithdrawResponse_>(www.downloadHandler.text);

        // Any other status, or a missing data array, leaves the existing rows as they are.
        if (response.status == 1 && response.data != null)
        {
            ShowWithdrawData(response.data);
        }
        else
        {
            Debug.Log("⚠️ No withdraw history found");
        }
    }

    

    /// <summary>
    /// Destroy removes the old rows only at the end of the frame, so old and new rows briefly share
    /// the container.
    /// </summary>
    void ShowWithdrawData(WithdrawData[] withdrawals)
    {
        // remove previous rows
        foreach (Transform t in WithdrawContainer)
            Destroy(t.gameObject);

        foreach (var w in withdrawals)
        {
            GameObject row = Instantiate(WithdrawPrefab, WithdrawContainer);

            TextMeshProUGUI[] texts = row.GetComponentsInChildren<TextMeshProUGUI>();

            // GetComponentsInChildren returns the texts in hierarchy order, which decides which
            // field each one shows.
            texts[0].text = w.id.ToString(); // ID
            texts[1].text = w.amount.ToString(); // Amount
            texts[2].text = w.type;
        }
    }
}
