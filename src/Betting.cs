/*
 * Builds a bet slip for a number game and sends it to the server. Taps on Bet and the pair
 * generators all go through AddValue, which fills a dictionary from bet number to summed stake
 * after checking the whole slip against the wallet held by SpinWheelGame. After each change,
 * ActivatePanels and ShowTotal (or PrintAll) redraw the per-number panels and the totals.
 * ShowTotal and PrintAll also refresh Bettotalamount, the figure BetPlace later sends. A reply
 * with status 1 stores the new wallet, hands the slip to the printer and then clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;



/// <summary>
/// Serializable with public fields so JsonUtility can write each entry of BetRequest.bets; one Bet
/// holds a bet number and its summed stake from the amounts dictionary.
/// </summary>
[System.Serializable]
public class Bet
{
    public string betNumber;
    public int betAmount;

    public Bet(string number, int amount)
    {
        betNumber = number;
        betAmount = amount;
    }
}

/// <summary>
/// Request body for the betting endpoint; the field names become the JSON keys, so renaming any of
/// them changes what the server receives.
/// </summary>
[System.Serializable]
public class BetRequest
{
    public string token;
    public string gamename;
    public string periodid;
    public float Total_betamount;
    public List<Bet> bets;
}

/// <summary>
/// Reply parsed from the betting endpoint; status 1 is treated as accepted, with user_wallet
/// holding the new balance and gameid passed on to the printer.
/// </summary>
[System.Serializable]
public class BetApiResponse
{
    public int status;
    public string gameid;
    public float user_wallet;
    public string message;
}

public class Betting : MonoBehaviour
{
    /// <summary>
    /// Coin selector images; BetIcons resets every one of them before highlighting the picked coin.
    /// </summary>
    public GameObject[] Coins;
    public TextMeshProUGUI TotalbetAmount;
    public TextMeshProUGUI user_wallet;
    /// <summary>
    /// Per-number panels indexed by bet key: numeric keys use their own value as the index, A and B
    /// keys use 100 to 119 from ActivatePanels' table, and keys at or beyond the array length get
    /// no panel.
    /// </summary>
    public GameObject[] Betpanle;
    public GameObject[] Betpanle1;
    /// <summary>
    /// Slip total sent as Total_betamount; only PrintAll and ShowTotal set it, so it reflects the
    /// slip as of the last redraw rather than a sum taken at send time.
    /// </summary>
    private float Bettotalamount;

    public Sprite Bg1;

    public GameObject Model;
    public TextMeshProUGUI Error;
    /// <summary>
    /// Label that OpenModel fills and shows for two seconds for validation and server messages.
    /// </summary>
    public TextMeshProUGUI Error_;
    public TMP_InputField valueA;
    public TMP_InputField valueB;
    public Toggle myCheckbox;
    public TMP_InputField Amount;
    public TextMeshProUGUI TotalCount;
    public TextMeshProUGUI TotalPoint;
    public GameObject Loading;
    public Toggle Combo;
    public Toggle Jodi;

    public Button jodiBtn;

    private string Jsondatasave;

    public RawPrinterHelper printer;

    private Image modelImage;

    /// <summary>
    /// Listeners are registered here, so Combo or Jodi changes made before Start do not reach
    /// OnComboChanged or OnJodiChanged; the loading overlay is hidden after two seconds no matter
    /// what else has finished.
    /// </summary>
    void Start()
    {
        Combo.onValueChanged.AddListener(OnComboChanged);
        Jodi.onValueChanged.AddListener(OnJodiChanged);
        Loading.gameObject.SetActive(true);
        StartCoroutine(hideLoading());

        if (Model != null)
        {
            modelImage = Model.GetComponent<Image>();
        }
    }


    public void Exit()
    {
        SceneManager.LoadScene("Lobby");
    }


    IEnumerator hideLoading()
    {
        yield return new WaitForSeconds(2);
        Loading.gameObject.SetActive(false);


    }


    /// <summary>
    /// Lets UI events or other scripts show a message without starting the coroutine themselves.
    /// </summary>
    public void OpenHIde(string message, int status)
    {

        StartCoroutine(OpenModel(message, status));
    }

    /// <summary>
    /// Shows the message on Error_ and then blanks and hides it after two seconds; the status
    /// argument does not change what is shown.
    /// </summary>
    public IEnumerator OpenModel(string message, int status)
    {
        Debug.Log(message);
        Error_.gameObject.SetActive(true);
        Error_.text = message;
        yield return new WaitForSeconds(2f); // Show modal for 2 seconds

        Error_.text = "";
        Error_.gameObject.SetActive(false);

    }


    /// <summary>
    /// Sets the stake each Bet tap adds; values below 5 are refused with a message and Selectcoin
    /// keeps its previous value, which is 10 until first changed.
    /// </summary>
    public void CoinsChange(int amount)
    {

        if (amount < 5)
        {
            Debug.Log(amount + "aamount");
            StartCoroutine(OpenModel("Minmun Rs. 5 Select ", 2));

        }
        else
        {
            Selectcoin = amount;
        }

    }


    /// <summary>
    /// Every coin is reset before the given image is tinted, so when image is one of Coins it ends
    /// up the only highlighted one; coins without an Image component are skipped.
    /// </summary>
    public void BetIcons(Image image)
    {
        Color defaultColor = HexToColor("#7C7C7C");

        foreach (GameObject coin in Coins)
        {


            Image imageToChange = coin.GetComponent<Image>();
            if (imageToChange != null)
            {

                imageToChange.color = defaultColor;
            }
        }
        image.color = HexToColor("#FFFFFF");
    }








    // Dictionary to store key and amount
    private Dictionary<string, int> amounts = new Dictionary<string, int>();
    private int Selectcoin = 10;
    /// <summary>
    /// Last number passed to Bet; BetImages reads its stake, so it names a number even when the
    /// last AddValue was refused.
    /// </summary>
    private string NewNumber = "0";
    /// <summary>
    /// The check compares the wallet with the whole slip plus the new stake, not with the stake
    /// alone. Example: wallet 100, slip total 90, value 20 gives 110, which is over 100, so nothing
    /// is added and the message shows; value 10 gives exactly 100 and is accepted. A SpinWheelGame
    /// must exist in the scene for the wallet read.
    /// </summary>
    private void AddValue(string index, int value)
    {
        float walletAmount = FindObjectOfType<SpinWheelGame>().UserWallet_;
        int oldAmounts = GetTotalAmount() + value;
        Debug.Log(walletAmount + "old " + oldAmounts);
        if (walletAmount >= oldAmounts)
        {
            if (amounts.ContainsKey(index))
            {
                amounts[index] += value;
            }
            else
            {
                amounts[index] = value;
            }
        }
        else
        {
            StartCoroutine(OpenModel("Your wallet is not sufficient.", 2));
        }
    }



    /// <summary>
    /// Sums all stakes for the wallet check in AddValue; an empty slip gives 0.
    /// </summary>
    private int GetTotalAmount()
    {
        // Iterate over the dictionary and sum all the values
        int totalAmount = 0;
        foreach (var entry in amounts)
        {
            totalAmount += entry.Value;
        }
        return totalAmount;
    }


    /// <summary>
    /// PrintAll runs even when AddValue refused the stake, in which case it only redraws the
    /// unchanged total.
    /// </summary>
    public void Bet(string value)
    {

        NewNumber = value;
        AddValue(value, Selectcoin);

        PrintAll();
        FindObjectOfType<Records>().PlayMusic1();
    }




    /// <summary>
    /// Shows the stake for the number most recently passed to Bet. GetAmountByKey returns 0 for a
    /// missing key, so a number with no stake leaves the image untouched.
    /// </summary>
    public void BetImages(Image image)
    {

        float amountValue = GetAmountByKey(NewNumber);
        if (amountValue == 0)
        {
            Debug.Log("amount not found");
            return;
        }
        image.gameObject.SetActive(true);
        // Get the TextMeshProUGUI component by finding it in children
        TextMeshProUGUI textComponent = image.gameObject.GetComponentInChildren<TextMeshProUGUI>();



        if (textComponent != null)
        {

            // Only the first TextMeshProUGUI found under the image receives the amount.
            textComponent.text = amountValue.ToString();
        }
        else
        {
            Debug.Log("not get text");
        }
    }


    //delete last 
    public void RemoveOne()
    {
        // Removes the key that comes last when the dictionary's keys are enumerated; the keys are
        // copied into a list so that position can be indexed.
        if (amounts.Count > 0)
        {
            int lastIndex = amounts.Count;
            string lastKey = new List<string>(amounts.Keys)[lastIndex - 1]; // Get last key
            amounts.Remove(lastKey); // Remove without triggering error

            Debug.Log("Removed key: " + lastKey);
        }
        else
        {
            Debug.Log("No items to remove.");
        }
        // Panels and totals are redrawn even when nothing was removed.
        ActivatePanels();
        ShowTotal();
    }
    //while palce bet 
    public void CLearBetAll_()
    {
        // Clears the slip but keeps valueA, valueB and Amount, which GeneratePairs reads right
        // after calling this.
        for (int i = 0; i < Betpanle.Length; i++)
        {
            Betpanle[i].SetActive(false);
        }
        amounts.Clear();
        ShowTotal();
    }

    //any time you want clear 
    public void ClearBetAll()
    {
        // Also blanks the three inputs; runs after a successful bet and on every Combo or Jodi
        // change.
        for (int i = 0; i < Betpanle.Length; i++)
        {
            Betpanle[i].SetActive(false);
        }
        amounts.Clear();
        ShowTotal();
        valueB.text = "";
        valueA.text = "";
        Amount.text = "";
    }



    // this is wanna bet api reqvest 
    public void BetPlace()
    {
        // Game id and timer come from static SpinWheelGame fields. Betting is refused below 15, so
        // Timerr 14 shows the message and 15 sends.
        string gameId = SpinWheelGame.GameId;
        string token = PlayerPrefs.GetString("user_token");
        string gameName = "Testing";

        Debug.Log(SpinWheelGame.Timerr + "Timerr");
        if (SpinWheelGame.Timerr < 15)
        {
            StartCoroutine(OpenModel("bet time close last 15 sec.", 2));
            return;
        }
        else
        {
            // Bettotalamount goes out as the total, as last set by PrintAll or ShowTotal.
            StartCoroutine(BetRequest(gameId, token, gameName, Bettotalamount));
            FindObjectOfType<Records>().PlayMusic2();
        }
    }




    /// <summary>
    /// Hands the current slip and the server's game id to the printer. BetRequest calls this before
    /// ClearBetAll, so amounts still holds the placed bets at the time of the call.
    /// </summary>
    public void PrinThis(string gameid)
    {
        if (printer != null)
        {
            printer.DataPass(amounts, gameid);
        }
        else
        {
            Debug.LogError("⚠️ RawPrinterHelper not assigned in Inspector!");
        }

    }




    /// <summary>
    /// Sends one Bet per dictionary key, so repeated taps on a number arrive as one summed entry. A
    /// failed request, including a non-success HTTP code, is only logged and the slip is kept. A
    /// reply whose status is not 1 shows the server's message and also keeps the slip.
    /// </summary>
    IEnumerator BetRequest(string GameId, string token, string gamename, float Bettotalamount)
    {
        List<Bet> bets = new List<Bet>();

        foreach (var item in amounts)
        {
            bets.Add(new Bet(item.Key, item.Value));
        }

        BetRequest requestData = new BetRequest
        {
            token = token,
            gamename = gamename,
            periodid = GameId,
            Total_betamount = Bettotalamount,
            bets = bets
        };

        string jsonData = JsonUtility.ToJson(requestData);

        var Bet = Login.Baseurl;
        using (UnityWebRequest www = new UnityWebRequest(Bet + "bettingFF", "POST"))
        {


            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                BetApiResponse response1 = JsonUtility.FromJson<BetApiResponse>(www.downloadHandler.text);

                if (response1.status == 1)
                {
                    Debug.Log(response1.message + "sd");

                    StartCoroutine(OpenModel(response1.message, 1));
                    Debug.Log(response1.gameid);
                    float walletAmount = response1.user_wallet;
                    Debug.Log(walletAmount + "wallet");
                    // The new balance goes into PlayerPrefs under the same key Login writes, and
                    // the label shows two decimals, so 125.5 appears as 125.50.
                    PlayerPrefs.SetFloat("user_wallet", walletAmount);
                    user_wallet.text = walletAmount.ToString("0.00");
                    Debug.Log("status is 1");
                    PrinThis(response1.gameid);
                    ClearBetAll();
                }
                else
                {
                    StartCoroutine(OpenModel(response1.message, 2));
                    Debug.Log("status is 2");
                }
            }
            else
            {
                Debug.LogError("Error: " + www.error);
            }
        }

    }



    // this is a onj print in to console used 
    void PrintAll()
    {
        // Besides logging, sets Bettotalamount and TotalbetAmount, which is why Bet calls it after
        // each tap.
        string result = "Amounts: ";
        float totalAmount = 0;
        foreach (var entry in amounts)
        {
            result += string.Format("[{0}:{1}] ", entry.Key, entry.Value);
            totalAmount += entry.Value;
        }
        Bettotalamount = totalAmount;
        TotalbetAmount.text = totalAmount.ToString();
        Debug.Log(result + "sdfd" + totalAmount);
    }

    // If you want to get a specific amount for a key untill update tracking 
    float GetAmountByKey(string key)
    {
        // A missing key yields 0, which BetImages treats as no stake.
        if (amounts.ContainsKey(key))
        {
            return amounts[key];
        }
        else
        {
            Debug.LogWarning("Key '" + key + "' not found in amounts!");
            return 0;
        }
    }


    public static Color HexToColor(string hexColor)
    {
        // Try parsing the hex color string into a Color
        if (ColorUtility.TryParseHtmlString(hexColor, out Color color))
        {
            return color; // Return the parsed color
        }
        else
        {
            // If parsing fails, return a default color (white) and log the error
            Debug.LogWarning("Invalid hex color: " + hexColor);
            return Color.white; // Default fallback color
        }
    }


    /// <summary>
    /// When Jodi was on, setting Jodi.isOn to false fires its onValueChanged, so
    /// OnJodiChanged(false) clears the slip as well. Turning Combo off only clears.
    /// </summary>
    void OnComboChanged(bool isOn)
    {
        if (isOn)
        {
            Jodi.isOn = false;
            valueB.gameObject.SetActive(false);        // Hide B
            myCheckbox.gameObject.SetActive(true);         // Show checkbox    
            jodiBtn.gameObject.SetActive(false);
        }
        ClearBetAll();
    }

    void OnJodiChanged(bool isOn)
    {
        if (isOn)
        {
            Combo.isOn = false;
            valueB.gameObject.SetActive(true);         // Show B
            myCheckbox.gameObject.SetActive(false);        // Hide checkbox
            jodiBtn.gameObject.SetActive(true);
        }
        ClearBetAll();
    }

    /// <summary>
    /// Amount must hold an integer or int.Parse throws before any check. With the checkbox on, each
    /// digit pairs with itself and with every other position, so "123" gives 11, 12, 13, 21, 22,
    /// 23, 31, 32 and 33, nine keys at the amount each. With it off, only distinct positions in
    /// both orders are used, so "123" gives 12, 21, 13, 31, 23 and 32.
    /// </summary>
    public void GeneratePairs()
    {
        CLearBetAll_();
        string input = valueA.text;
        int inputA = int.Parse(Amount.text);

        // Returning here leaves the slip already emptied by CLearBetAll_.
        if (input.Length < 2)
        {
            Debug.LogWarning("Need at least 2 digits!");
            return;
        }

        // Each AddValue is checked on its own, so if the wallet runs short midway the earlier
        // pairs stay and later ones are refused with a message. Repeated digits hit the same key
        // and add up: "112" with the checkbox off adds to 11, 12 and 21 twice each.
        if (myCheckbox.isOn)
        {
            for (int i = 0; i < input.Length; i++)
            {
                // Self pair (like 99)
                string selfPair = input[i].ToString() + input[i].ToString();
                AddValue(selfPair, inputA);
                Debug.Log(string.Format("Added self: {0} => {1}", selfPair, inputA));

                // Pair with other digits
                for (int j = 0; j < input.Length; j++)
                {
                    if (i != j)
                    {
                        string pair = input[i].ToString() + input[j].ToString();
                        AddValue(pair, inputA);
                        Debug.Log(string.Format("Added pair: {0} => {1}", pair, inputA));
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < input.Length; i++)
            {
                for (int j = i + 1; j < input.Length; j++)
                {
                    string pairA = input[i].ToString() + input[j].ToString();
                    string pairB = input[j].ToString() + input[i].ToString();
                    AddValue(pairA, inputA);
                    AddValue(pairB, inputA);
                    Debug.Log(string.Format("Added: {0}, {1} => {2}", pairA, pairB, inputA));
                }
            }
        }

        ActivatePanels();
        ShowTotal();
    }
    // Function to calculate and show total count & total points
    void ShowTotal()
    {
        // Count is the number of distinct bet numbers and points is their summed stake, so 12 at
        // 10 and 21 at 10 give count 2 and points 20; the sum also becomes Bettotalamount.
        int totalCount = amounts.Count;
        int totalPoints = 0;

        foreach (var entry in amounts)
        {
            totalPoints += entry.Value;  // Sum all point values
        }

        Bettotalamount = totalPoints;

        // Update UI text fields if assigned
        if (TotalCount != null)
            TotalCount.text = totalCount.ToString();

        if (TotalPoint != null)
            TotalPoint.text = totalPoints.ToString();

        if (TotalbetAmount != null)
            TotalbetAmount.text = totalPoints.ToString();
    }











    /// <summary>
    /// Unlike GeneratePairs it does not clear first, so new pairs add onto the existing slip. Each
    /// character of A is paired with each character of B in that order, skipping equal characters,
    /// so A "12" with B "23" gives 12, 13 and 23. Amount is parsed before the emptiness check, so
    /// it must hold an integer even when A or B is empty.
    /// </summary>
    public void GeneratePairsJodi()
    {
        string valueAText = valueA.text;
        string valueBText = valueB.text;
        int inputA = int.Parse(Amount.text);

        if (string.IsNullOrEmpty(valueAText) || string.IsNullOrEmpty(valueBText))
        {
            Debug.LogWarning("Need both A and B values!");
            return;
        }

        foreach (char a in valueAText)
        {
            foreach (char b in valueBText)
            {
                if (a != b)
                {
                    string pair = a.ToString() + b.ToString();
                    AddValue(pair, inputA);
                    Debug.Log("Added: " + pair);
                }
            }
        }

        ActivatePanels();
        ShowTotal();
    }




    // Function to activate the correct panels
    public void ActivatePanels()
    {
        // Deactivate all panels initially
        foreach (GameObject panel in Betpanle)
        {
            panel.SetActive(false);
        }

        // Mapping A0-A9 & B0-B9 keys
        Dictionary<string, int> mapping = new Dictionary<string, int>()
    {
        { "A1", 100 }, { "A2", 101 }, { "A3", 102 }, { "A4", 103 }, { "A5", 104 },
        { "A6", 105 }, { "A7", 106 }, { "A8", 107 }, { "A9", 108 }, { "A0", 109 },
        { "B1", 110 }, { "B2", 111 }, { "B3", 112 }, { "B4", 113 }, { "B5", 114 },
        { "B6", 115 }, { "B7", 116 }, { "B8", 117 }, { "B9", 118 }, { "B0", 119 }
    };

        // Iterate over all amounts and activate the corresponding panel
        foreach (var entry in amounts)
        {
            // Numeric keys use their value as the index, so "07" lights panel 7; other keys use
            // the table, so "A3" gives 102. Keys that are neither, or whose index is negative or
            // not below Betpanle.Length, light nothing.
            int index = -1;

            // Check if the key is numeric (0-99)
            if (int.TryParse(entry.Key, out int numericKey))
            {
                index = numericKey;
            }
            else if (mapping.ContainsKey(entry.Key)) // Map A0-A9, B0-B9
            {
                index = mapping[entry.Key];
            }

            // Ensure valid index
            if (index >= 0 && index < Betpanle.Length)
            {
                Betpanle[index].SetActive(true);
                // Update panel texts
                var texts = Betpanle[index].GetComponentInChildren<TextMeshProUGUI>();
                // The panel's first TextMeshProUGUI child shows that number's stake.
                if (texts != null)
                    texts.text = entry.Value.ToString();
            }
        }
    }






}
