/*
 * Sends a password change for the logged-in user and offers logout. OnSubmitChangePassword reads
 * the saved user_token, checks that the new and confirm fields match, and starts
 * SendChangePasswordRequest. That coroutine posts the JSON and shows either the server's message
 * or the network error through OpenModel for two seconds. Logout removes the saved session keys
 * and returns to the Login scene.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;

[System.Serializable]
public class ChangePasswordRequest
{
    public string token;
    public string old_password;
    public string new_password;
}

[System.Serializable]
public class ChangePasswordResponse
{
    public int status;
    public string message;
}

public class ChangePasswordAPI : MonoBehaviour
{
    /// <summary>
    /// The URL is built from Login.Baseurl when the component is created, so later changes to
    /// Baseurl are not seen here.
    /// </summary>
    [Header("API Settings")]
    private string apiUrl = Login.Baseurl+"change_password";

    [Header("UI Input Fields")]
    public TMP_InputField oldPasswordInput;
    public TMP_InputField newPasswordInput;
    public TMP_InputField confirmPasswordInput;

    public GameObject HideModal;
    public GameObject Model;
    public TextMeshProUGUI Error;

    /// <summary>
    /// The old password is sent as typed and only the server checks it; a missing token is only
    /// logged, with nothing shown to the user.
    /// </summary>
    public void OnSubmitChangePassword()
    {
        string token = PlayerPrefs.GetString("user_token", "");

        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("User token not found!");
            return;
        }

        if (newPasswordInput.text != confirmPasswordInput.text)
        {
            StartCoroutine(OpenModel("New password and confirm password do not match!"));
            return;
        }

        ChangePasswordRequest requestData = new ChangePasswordRequest();
        requestData.token = token;
        requestData.old_password = oldPasswordInput.text;
        requestData.new_password = newPasswordInput.text;

        string jsonData = JsonUtility.ToJson(requestData);
        Debug.Log("Sending change password request");

        StartCoroutine(SendChangePasswordRequest(jsonData));
    }

    /// <summary>
    /// Only these five keys are deleted; winamount and the claim keys that Login also saves stay in
    /// PlayerPrefs.
    /// </summary>
    public void Logout()
    {
        PlayerPrefs.DeleteKey("user_token");
        PlayerPrefs.DeleteKey("user_id");
        PlayerPrefs.DeleteKey("user_wallet");
        PlayerPrefs.DeleteKey("user_name");
        PlayerPrefs.DeleteKey("user_mobile");
        PlayerPrefs.Save();
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// When the reply parses, HideModal is hidden and the message shown whatever the status value
    /// is.
    /// </summary>
    IEnumerator SendChangePasswordRequest(string jsonData)
    {

        using UnityWebRequest request = new UnityWebRequest(apiUrl, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);

        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Response: " + request.downloadHandler.text);
            ChangePasswordResponse response = JsonUtility.FromJson<ChangePasswordResponse>(request.downloadHandler.text);

            if (response != null)
            {
                HideModal.SetActive(false);
                StartCoroutine(OpenModel(response.message));
                Debug.Log("Status: " + response.status);
                Debug.Log("Message: " + response.message);
            };
        }
        else
        {
            Debug.LogError("Error: " + request.error);
            StartCoroutine(OpenModel(request.error));
        }
    }
    private IEnumerator OpenModel(string message)
    {
        Debug.Log(message);
        Model.SetActive(true);
        Error.text = message;
        yield return new WaitForSeconds(2f); // Show modal for 2 seconds
        Model.SetActive(false);
    }
}
