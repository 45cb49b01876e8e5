/*
 * Loads the user's deposit history once at Start and lists it. The coroutine posts the saved
 * token, and on status 1 with data it rebuilds the rows under DepositContainer from DepositPrefab.
 * Status 4 wipes all PlayerPrefs and returns to Login; anything else only logs.
 */
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using System.Collections;
using UnityEngine.SceneManagement;

[System.Serializable]
public class DepositRequest
{
    public string token;
}

[System.Serializable]
public class DepositResponse
{
    public int status;
    public string message;
    public DepositData[] data;
}

[System.Serializable]
public class DepositData
{
    public int id;
    public float amount;
    public string type;
}

public class DepositHistory : MonoBehaviour
{
    public Transform DepositContainer;
    public GameObject DepositPrefab;

    void Start()
    {
        StartCoroutine(LoadDepositHistory());
    }

    /// <summary>
    /// A network or HTTP failure stops before parsing and only logs, leaving any existing rows in
    /// place.
    /// </summary>
    IEnumerator LoadDepositHistory()
    {
        string token = PlayerPrefs.GetString("user_token", "YOUR_USER_TOKEN");
        string apiUrl = Login.Baseurl + "getdeposithostroy";

        string jsonData = JsonUtility.ToJson(new DepositRequest { token = token });

        using UnityWebRequest www = new UnityWebRequest(apiUrl, "POST");
        byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(jsonData);
        www.uploadHandler = new UploadHandlerRaw(bodyRaw);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("❌ Network Error: " + www.error);
            yield break; // stop here if network error
        }

        Debug.Log("✅ Response: " + www.downloadHandler.text);

        // Parse response
        DepositResponse response = JsonUtility.FromJson<DepositResponse>(www.downloadHandler.text);

        // Status 1 with no data array falls through to the last branch and only logs.
        if (response.status == 1 && response.data != null)
        {
            ShowDepositData(response.data);
        }
        else if (response.status == 4)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            SceneManager.LoadScene("Login");
        }
        else
        {
            Debug.Log("⚠️ No deposit data found");
        }
    }

    /// <summary>
    /// Old rows are destroyed before new ones are added. DepositPrefab must contain at least three
    /// TextMeshProUGUI components, which are filled in hierarchy order with id, amount and type.
    /// </summary>
    void ShowDepositData(DepositData[] deposits)
    {
        // Clear old deposits
        foreach (Transform child in DepositContainer)
            Destroy(child.gameObject);

        // Show new deposits
        foreach (DepositData deposit in deposits)
        {
            GameObject newDeposit = Instantiate(DepositPrefab, DepositContainer);
            TextMeshProUGUI[] texts = newDeposit.GetComponentsInChildren<TextMeshProUGUI>();

            texts[0].text = deposit.id.ToString();
            texts[1].text = deposit.amount.ToString();
            texts[2].text = deposit.type;
        }
    }
}
