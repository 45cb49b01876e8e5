/*
 * Drives a paged bet-history screen. MarketLoadHistory posts the stored user token and the current
 * page to the betrecords endpoint, parses the reply into DepositeResponse, and rebuilds one prefab
 * row per record. NextPage and BackPage keep current_Page between 1 and Total_page and reload.
 * ShowBet keeps a slip's raw JSON in VIewMoreData, rewrites it into BetRecord form, and fills the
 * matching betsPanel cells, with A and B codes placed above index 100. GameIdGet stores
 * ViewGameId, and PrinThis and PrinterPage read these two fields when printing. The serializable
 * classes at the end are the JsonUtility shapes for the request and the responses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using System.Text.RegularExpressions;     // normal method to do the below thing

public class Records : MonoBehaviour
{
    // Bet show data all
    public TextMeshProUGUI ShowPage;
    /// <summary>
    /// Starts at 1 and is changed only by NextPage and BackPage. It is sent as the page number in
    /// each request.
    /// </summary>
    int current_Page = 1;
    /// <summary>
    /// Set from the server's totalPages, and used as the upper bound in NextPage.
    /// </summary>
    int Total_page = 1;
    public Transform DespositeConatiner;
    public GameObject DespositePerfab;
    public TextMeshProUGUI SHowError;

    // Slips show
    public GameObject BetshowPanle;
    public TextMeshProUGUI[] betsPanel;
    /// <summary>
    /// Holds the last successful raw response body.
    /// </summary>
    private string Jsondatasave;

    // printer 
    public RawPrinterHelper printer;

    // UI TEXT SAVE
    public TextMeshProUGUI GameidShow;
    public TextMeshProUGUI BetAmounttext;
    public TextMeshProUGUI WinAmounttext;
    public TextMeshProUGUI WinNumber; 

    // audio player
    public AudioSource musicSource1;
    public AudioSource musicSource2;

    // global variable
    public string VIewMoreData;

    /// <summary>
    /// Set only in GameIdGet. PrinThis and PrinterPage read it together with VIewMoreData, which
    /// ShowBet sets.
    /// </summary>
    public string ViewGameId;  // Global save variable

    /// <summary>
    /// Stops and rewinds both sources when the object loads, so music carried over from a previous
    /// scene does not keep playing.
    /// </summary>
    private void Awake()
    {
        // Scene ka music reset karo
        if (musicSource1.isPlaying)
        {
            musicSource1.Stop();
            musicSource1.time = 0f;
        }

        if (musicSource2.isPlaying)
        {
            musicSource2.Stop();
            musicSource2.time = 0f;
        }
    }

    void Start()
    {
        // Shows "1/1" until the first response sets the real page count.
        ShowPage.text = current_Page.ToString() + "/" + Total_page.ToString();
    }

    public void PlayMusic1()
    {
        // Stop and rewind before Play, so pressing again restarts the track from the beginning
        // instead of continuing it.
        musicSource1.Stop();
        musicSource1.time = 0f;
        musicSource1.Play();
        Debug.Log("🎵 Music restarted from beginning");
    }

    public void PlayMusic2()
    {
        musicSource2.Stop();
        musicSource2.time = 0f;
        musicSource2.Play();
        Debug.Log("🎵 Music restarted from beginning");
    }

    public void GetMarketId()
    {
        // The request runs as a coroutine, and the list updates only when the response arrives.
        StartCoroutine(MarketLoadHistory());
    }

    IEnumerator MarketLoadHistory()
    {
        // The endpoint is appended to Login.Baseurl as is, so that base must already end with a
        // separator.
        string url = Login.Baseurl + "betrecords";
        // If no token has been saved yet, an empty token is sent and the server decides the
        // result.
        string T = PlayerPrefs.GetString("user_token", "");

        var jsonObj = new BetRecordsRequest
        {
            Token = T,
            page = current_Page
        };

        // JsonUtility writes the public fields under their exact names, for example
        // {"Token":"…","page":2}.
        string jsonData = JsonUtility.ToJson(jsonObj);
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);

        // The using block disposes the request once the coroutine finishes with it.
        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            // Yields until the request completes; everything after this line runs in a later
            // frame.
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                string responseText = www.downloadHandler.text;
                Debug.Log("Response: " + responseText);

                Jsondatasave = responseText;

                DepositeResponse response = JsonUtility.FromJson<DepositeResponse>(responseText);
                // A body that parses to null keeps the page count shown and clears the list below.
                if (response != null)
                {
                    // A reply without totalPages gives 0. The label then reads, for example,
                    // "1/0", and NextPage does nothing.
                    Total_page = response.totalPages;
                    ShowPage.text = current_Page.ToString() + "/" + Total_page.ToString();
                }

                // Rows are rebuilt only when at least one record came back. Otherwise the old rows
                // are cleared and a message is shown.
                if (response != null && response.data != null && response.data.Length > 0)
                {
                    MarketShow(response.data);
                    SHowError.text = "";
                }
                else
                {
                    foreach (Transform child in DespositeConatiner)
                    {
                        Destroy(child.gameObject);
                    }
                    SHowError.text = "Data not found";
                }
            }
            else
            {
                // A transport or HTTP error leaves the current rows and page label as they were.
                Debug.LogError("Request failed: " + www.error);
                SHowError.text = "Server error";
            }
        }
    }


    /// <summary>
    /// Prints through RawPrinterHelper directly, using the slip that ShowBet and GameIdGet stored
    /// most recently.
    /// </summary>
    public void PrinThis()
    {
        if (printer != null)
        {
            Debug.Log( VIewMoreData + "gameid" + ViewGameId);
            printer.DataPass1(VIewMoreData,ViewGameId);
        }
        else
        {
            Debug.LogError("⚠️ RawPrinterHelper not assigned in Inspector!");
        }
    }



    /// <summary>
    /// Clears old rows and creates one prefab instance per record. Destroy takes effect at the end
    /// of the frame, so old rows stay until then.
    /// </summary>
    void MarketShow(data[] data)
    {
        foreach (Transform child in DespositeConatiner)
        {
            Destroy(child.gameObject);
        }

        foreach (var item in data)
        {
            GameObject newobj = Instantiate(DespositePerfab, DespositeConatiner);
            // The texts come back in hierarchy order, so the prefab's first five TextMeshPro
            // children decide which value goes where.
            TextMeshProUGUI[] texts = newobj.GetComponentsInChildren<TextMeshProUGUI>();

            // Rows with fewer than five texts are created but left blank.
            if (texts.Length >= 5)
            {
                texts[0].text = item.gameid;  // gameid
                texts[1].text = item.bet_amount.ToString();  // bet_amount
                texts[2].text = item.winamount.ToString();   // winamount
                texts[3].text = item.bet_number;  // bet_number
                texts[4].text = item.gameid;   // gameid
                // A sixth text is optional and shows the winning number when it is present.
                if (texts.Length > 5)
                    texts[5].text = item.win_number.ToString();   // win_number
            }
        }
    }

    public void NextPage()
    {
        // Does nothing on the last page; otherwise it moves forward one page and reloads.
        if (Total_page > current_Page)
        {
            current_Page++;
            StartCoroutine(MarketLoadHistory());
        }
    }

    public void BackPage()
    {
        // Never goes below page 1.
        if (current_Page > 1)
        {
            current_Page--;
            StartCoroutine(MarketLoadHistory());
        }
    }

    /// <summary>
    /// Shows the selected game ID and also stores it for printing.
    /// </summary>
    public void GameIdGet(string value)
    {
        GameidShow.text = value;
        ViewGameId = value;
        Debug.Log(value);
    }

    public void BetAmountGet(string value)
    {
        BetAmounttext.text = value;
        Debug.Log(value);
    }

    public void WinAmountGet(string value)
    {
        WinAmounttext.text = value;
        Debug.Log(value);
    }

    public void WinNumber_(string value)
    {
        WinNumber.text = value;
        Debug.Log(value);
    }
    /// <summary>
    /// Shows one slip. VIewMoreData is stored before the JSON is rewritten, so printing later
    /// parses the original key:amount form.
    /// </summary>
    public void ShowBet(string rawJson)
    {

        VIewMoreData = rawJson;
        // The panel opens before parsing, so it still shows the reset cells if parsing fails.
        BetshowPanle.SetActive(true);

        // UI reset
        for (int i = 0; i < betsPanel.Length; i++)
        {
            // Each cell is reset to "0" in white and normal weight, so values from the previous
            // slip do not stay on screen.
            betsPanel[i].text = "0";
            betsPanel[i].color = Color.white;
            betsPanel[i].fontStyle = FontStyles.Normal;
        }

        try
        {
            Debug.Log("Raw JSON: " + rawJson);

            // STEP 1: Replace Dictionary JSON → to BetRecord list JSON
            if (rawJson.Contains("{\"") && rawJson.Contains("\":"))
            {
                // {"a12": 100} → {"betNumber":"a12","betAmount":100}
                rawJson = Regex.Replace(rawJson, @"\{""([A-Za-z0-9]+)"":(\d+)\}", "{\"betNumber\":\"$1\",\"betAmount\":$2}");
            }

            // STEP 2: Wrap in { "bets": [...] }
            string wrappedJson = "{\"bets\":" + rawJson + "}";
            // Worked example: [{"12":100},{"A3":50}] becomes
            // {"bets":[{"betNumber":"12","betAmount":100},{"betNumber":"A3","betAmount":50}]}.
            // Objects with spaces or more than one pair keep their original shape.
            BetRecordList records = JsonUtility.FromJson<BetRecordList>(wrappedJson);

            // STEP 3: Show bet in UI
            foreach (var record in records.bets)
            {
                // Numeric keys are used directly as the index. For example, "04" parses to 4.
                if (int.TryParse(record.betNumber, out int index))
                {
                    // Out-of-range numeric keys are skipped without any warning, unlike the
                    // special codes below.
                    if (index >= 0 && index < betsPanel.Length)
                    {
                        // 🟢 Normal number like 12, 04 etc.
                        betsPanel[index].text = record.betAmount.ToString();
                        // Cells with an amount above zero turn red.
                        betsPanel[index].color = record.betAmount > 0 ? Color.red : Color.white;
                        betsPanel[index].fontStyle = FontStyles.Bold;

                        Debug.Log($"✅ betsPanel[{index}] = {record.betAmount}");
                    }
                    
                }
                else
                {
                    // 🟣 For A1 to A10 or B1 to B10
                    int specialIndex = MapSpecialBet(record.betNumber);

                    // Special codes outside the panel range, and codes MapSpecialBet does not
                    // recognise (-1), fall through to the warning.
                    if (specialIndex >= 0 && specialIndex < betsPanel.Length)
                    {
                        betsPanel[specialIndex].text = record.betAmount.ToString();
                        betsPanel[specialIndex].color = record.betAmount > 0 ? Color.red : Color.white;
                        betsPanel[specialIndex].fontStyle = FontStyles.Bold;

                        Debug.Log($"✅ [Special] betsPanel[{specialIndex}] = {record.betAmount}");
                    }
                    else
                    {
                        // Only non-numeric codes reach this warning.
                        Debug.LogWarning("⚠️ Unknown betNumber: " + record.betNumber);
                    }
                }

               
            }
        }
        catch (Exception e)
        {
            // Parse errors are logged only; the panel stays open with the reset values.
            Debug.LogError("⚠️ JSON Parse Error: " + e.Message);
        }
    }


    //function for map speacal sites variable like A12 bahart se print kara
    int MapSpecialBet(string code)
    {
        // A1 - A10 => betsPanel[101 - 110]
        if (code.StartsWith("A") && int.TryParse(code.Substring(1), out int a))
        {
            // For example, "A3" gives 103. The suffix is not range-checked here, so only the
            // caller's bounds check limits it.
            return 100 + a; // A1 - 101 ... A10 - 110
        }

        // B1 - B10 => betsPanel[111 - 120]
        if (code.StartsWith("B") && int.TryParse(code.Substring(1), out int b))
        {
            // For example, "B3" gives 113. "A" is tested first, so a code's first letter alone
            // decides the range.
            return 110 + b; // B1 - 111 ... B10 - 120
        }

        // Marks a code that is not recognised; callers treat any negative value as out of range.
        return -1; // unknown
    }

    // Helper to wrap raw JSON into {"bets": [...]}
    private string WrapJson(string rawJson)
    {
        // Produces the same {"bets":…} wrapper that ShowBet builds inline.
        return "{\"bets\":" + rawJson + "}";
    }




    /// <summary>
    /// Wraps the raw array, then rewrites digit-only keys, for example {"56":20} becomes
    /// {"key":56,"value":20}. Keys that contain letters are left unchanged.
    /// </summary>
    string ConvertToUnityJson(string raw)
    {
        // 1) Put {"bets":[ ... ]}
        string wrapped = "{\"bets\":" + raw + "}";

        // 2) {"56":20} → {"key":56,"value":20}
        string json = Regex.Replace(
            wrapped,
            "\\{\\\"(\\d+)\\\":(\\d+)\\}",
            "{\"key\":$1,\"value\":$2}"
        );

        // The key is written as an unquoted number, so a string field reading it needs JsonUtility
        // to accept that.
        return json;


    }


}

/// <summary>
/// The field names match the keys produced by ShowBet's regex, which is what lets JsonUtility fill
/// them.
/// </summary>
[Serializable]
public class BetRecord
{
    /// <summary>
    /// Kept as a string so codes such as "A3" and zero-padded numbers such as "04" survive.
    /// </summary>
    public string betNumber;  // bet number (e.g. 12)
    public int betAmount;     // bet amount
}

[Serializable]
public class BetRecordList
{
    /// <summary>
    /// Filled from the "bets" array in ShowBet's wrapper.
    /// </summary>
    public BetRecord[] bets;  // Inner array
}

/// <summary>
/// One history row. JsonUtility matches the server's keys to these exact field names, and any key
/// that does not match leaves the field at its default.
/// </summary>
[Serializable]
public class data
{
    public int id;
    public string gameid;
    public int bet_amount;
    public float Amount;
    public string bet_number;
    public int win_number;
    public string gamename;
    public float winamount;
    public string time;
}

[Serializable]
public class DepositeResponse
{
    /// <summary>
    /// Null or empty makes MarketLoadHistory clear the rows and show "Data not found".
    /// </summary>
    public data[] data;              // list of records
    public int totalRecords;
    /// <summary>
    /// Sets Total_page, which limits NextPage.
    /// </summary>
    public int totalPages;
    public int currentPage;
}

/// <summary>
/// The request body for betrecords, serialized with the field names exactly as written.
/// </summary>
[Serializable]
public class BetRecordsRequest
{
    public string Token;
    public int page;
}
