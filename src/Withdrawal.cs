/*
 * Sends a withdrawal request as a JSON POST with the stored token, the typed amount and the UPI or
 * bank text. It then shows the server's message, or the network error, in a popup for two seconds.
 * OnSubmitWithdrawal builds the body and starts SendWithdrawalRequest, which reports through
 * OpenModel.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

// -------- REQUEST MODEL --------
[System.Serializable]
public class WithdrawRequest
{
    public string TokenWith;
    public string AmountWith;
    public string upibank;
}

// -------- RESPONSE MODEL --------
[System.Serializable]
public class WithdrawResponse
{
    public int status;
    public string message;
}

public class WithdrawalAPI : MonoBehaviour
{
    [Header("UI Input Fields")]
    public TMP_InputField amountInput;
    public TMP_InputField upiInput;

    [Header("API Settings")]
    private string apiUrl = Login.Baseurl + "withdrawlsrequest";
    public GameObject HideModal;
    public GameObject Model;
    public TextMeshProUGUI Error;
    public void OnSubmitWithdrawal()
    {
        // Get saved token
        string token = PlayerPrefs.GetString("user_token", "");

        // Without a token nothing is sent and no popup appears.
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("User token not found!");
            return;
        }

        // Create request object
        WithdrawRequest request = new WithdrawRequest
        {
            TokenWith = token,
            AmountWith = amountInput.text,
            upibank = upiInput.text
        };
        Debug.Log(request+ "sd"+ apiUrl);
        // Convert to JSON
        string jsonData = JsonUtility.ToJson(request);

        Debug.Log("Sending withdrawal request: " + request.AmountWith);

        // Send API request
        StartCoroutine(SendWithdrawalRequest(jsonData));
    }

    IEnumerator SendWithdrawalRequest(string jsonData)
    {
        using UnityWebRequest www = new UnityWebRequest(apiUrl, "POST");

        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
        www.uploadHandler = new UploadHandlerRaw(bodyRaw);
        www.downloadHandler = new DownloadHandlerBuffer();

        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Error: " + www.error);
            // On a network failure the request form stays open behind the popup.
            StartCoroutine(OpenModel(www.error));

        }
        else
        {
            Debug.Log("Response: " + www.downloadHandler.text);

            WithdrawResponse response =
                JsonUtility.FromJson<WithdrawResponse>(www.downloadHandler.text);

            if (response != null)
            {
                // Any parsed response hides the request form before its message shows, whatever
                // its status.
                HideModal.SetActive(false);
                StartCoroutine(OpenModel(response.message));
                Debug.Log("Status: " + response.status);
                Debug.Log("Message: " + response.message);
            }
        }
    }
    // Open Popup
    IEnumerator OpenModel(string message)
    {
        Debug.Log(message);
        // Shows the popup with the given text, then hides it after two seconds.
        Model.SetActive(true);
        Error.text = message;
        yield return new WaitForSeconds(2f);
        Model.SetActive(false);
    }
}
