/*
 * Runs a repeating timed round of a three-wheel spin game. Once a second, Update derives the
 * seconds left in the current slot from the UTC clock and shows them; at 6 s left it plays the
 * round music, clears bets and starts GameLoadAPIAndSpin. That coroutine first posts the stored
 * token to load_game, which writes the three winning segment fields, and only then spins the
 * wheels to them in parallel. Wallet, winner and history labels change in a delayed coroutine
 * timed to the spin. isSpinning and apiCalled arm the trigger once per slot, and Start_ gives the
 * startup load a 1 s spin.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class SpinWheelGame : MonoBehaviour
{
    /// <summary>
    /// Serialized by JsonUtility into the load_game request body, a JSON object with one token
    /// field.
    /// </summary>
    [Serializable]
    public class GameLoadRequest
    {
        public string token;
    }

    [Header("UI")]
    public TextMeshProUGUI timerText;
    /// <summary>
    /// Result history labels: last gets the bare win_number of entry 0, and last1 to last5 show
    /// entries 0 to 4 as number × xvalue.
    /// </summary>
    public TextMeshProUGUI last;
    public TextMeshProUGUI last1;
    public TextMeshProUGUI last2;
    public TextMeshProUGUI last3;
    public TextMeshProUGUI last4;
    public TextMeshProUGUI last5;
    public TextMeshProUGUI userwallet;
    public TextMeshProUGUI winner;
    public float UserWallet_;
    public UnityEngine.UI.Image XImages;
    public Sprite X1;
    public Sprite X2;
    public Sprite X3;
    public Sprite X4;
    public Sprite X5;
    public Sprite X6;

    public TMP_InputField TakeAmount; 
    private int innerr_;

    /// <summary>
    /// Set from periodid on each load that returns data; being static, it is one value shared by
    /// every instance.
    /// </summary>
    public static string GameId;

    [Header("Wheel Transforms")]
    public Transform outerWheel;
    public Transform middleWheel;
    public Transform innerWheel;
    public AnimationCurve spinCurve;
    [Header("Wheel Settings")]
    public float spinDuration = 6f;
    /// <summary>
    /// Segment count for all three wheels; each segment spans 360 / totalSegments degrees, 36° at
    /// the default 10.
    /// </summary>
    public int totalSegments = 10;
    /// <summary>
    /// isSpinning and apiCalled together gate the 6-second trigger in Update; StartNewRound clears
    /// both.
    /// </summary>
    private bool isSpinning = false;
    private bool apiCalled = false;

    [Header("Game Settings")]
    public float slotDuration = 300f;       // 5 minutes
    public float bettingCloseTime = 12f;
    /// <summary>
    /// Last countdown value in whole seconds, written by UpdateTimerUI.
    /// </summary>
    public static int Timerr;
    public AudioSource musicSource;
    public AudioSource BGMusic;

    /// <summary>
    /// True until the first MultiWheelSpinRoutine call clears it; while true, the spin and the
    /// delayed label update both use 1 s.
    /// </summary>
    bool Start_ = true;

    public bool  bgSound = true;

    public Sprite bgMusictrue, bgMusicfalse;

    /// <summary>
    /// Rewinds the round music if it is already playing, and starts background music when that
    /// source is assigned.
    /// </summary>
    void Awake()
    {
        // Stop music if game loads from beginning
        if (musicSource.isPlaying)
        {
            musicSource.Stop();
            musicSource.time = 0f; // reset to start
            Debug.Log("⏹️ Music stopped on game load");
        }
        if (BGMusic)
        {
            BGMusic.Play();
        }
    }
    /// <summary>
    /// Toggles background music and swaps the sprite of the passed object's Image between
    /// bgMusicfalse and bgMusictrue; the object needs an Image component.
    /// </summary>
    public void BGSound(GameObject image)
    {
        UnityEngine.UI.Image image1 = image.GetComponent<UnityEngine.UI.Image>();
        if (bgSound)
        {
            bgSound = false;
            BGMusic.Stop();
            image1.sprite = bgMusicfalse;
        }
        else
        {
            bgSound = true;
            BGMusic.Play();
            image1.sprite = bgMusictrue;
        }
    }

    void Start()
    {
        // Fallback curve rising from 0 to 1 over the 0 to 1 range that SpinWheel evaluates, so
        // spins ease even when no curve is assigned.
        if (spinCurve == null || spinCurve.length == 0)
            spinCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        // Start_ is still true here, so this startup load spins the wheels to the latest result in
        // 1 s instead of waiting for the slot trigger.
        StartNewRound();
        if (Start_)
        {
            StartCoroutine(GameLoadAPIAndSpin());
        }
    }

    public void PlayMusic()
    {
        // Restart and play music from beginning
        musicSource.Stop();             // Stop any current playback
        musicSource.time = 0f;          // Go to start
        musicSource.Play();             // Play from start
        Debug.Log("🎵 Music restarted from beginning");
    }
    // ✅ Stop music
    public void StopMusic()
    {
        if (musicSource.isPlaying)
        {
            musicSource.Stop();
            Debug.Log("⏹️ Music stopped");
        }
    }
    /// <summary>
    /// Accumulates frame time so the slot logic below runs about once per second rather than every
    /// frame.
    /// </summary>
    float updateTimer = 0f;
    void Update()
    {
        updateTimer += Time.deltaTime;
        if (updateTimer >= 1f)
        {
            updateTimer = 0f; // reset the timer

            // Slot boundaries fall 10 s after each multiple of the slot length in Unix time; for a
            // 300 s slot, when nowMs % 300000 is 295500, timeLeft is 4.5 and the label shows 5.
            long nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 10000;
            long slotDurationMs = (long)(slotDuration * 1000f);
            long elapsedMs = nowMs % slotDurationMs;
            // C# % keeps the sign of the dividend, so a negative nowMs would give a negative
            // remainder; adding one slot brings it into 0 up to the slot length.
            if (elapsedMs < 0) elapsedMs += slotDurationMs;
            float timeLeft = (slotDurationMs - elapsedMs) / 1000f;

            bool isBettingAllowed = timeLeft > bettingCloseTime;

            UpdateTimerUI(Mathf.CeilToInt(timeLeft), isBettingAllowed);
            // Once this fires, apiCalled blocks every later check in the same slot until the reset
            // below clears it.
            if (!isSpinning && !apiCalled && timeLeft <= 6f)
            {
                Debug.Log("Step 1");
                PlayMusic();
                apiCalled = true;
                StartCoroutine(GameLoadAPIAndSpin());
                // Bets are cleared when the round starts resolving and again at the slot reset.
                FindObjectOfType<Betting>().ClearBetAll();
            }

            // Clearing both flags near the slot's end re-arms the 6-second trigger for the next
            // slot; a trigger still armed above 6 s means the checks stepped over that last second.
            if (timeLeft <= 1f || (apiCalled && timeLeft > 6f))
            {
                // With the default 6 s spin starting at or after 6 s left, the wheels are still
                // turning here, and StartNewRound clears isSpinning regardless.
                StopMusic();
                StartNewRound();
                FindObjectOfType<Betting>().ClearBetAll();
            }
        }
    }


    /// <summary>
    /// Publishes the rounded-up countdown into the static Timerr and the timer label.
    /// </summary>
    void UpdateTimerUI(int secondsLeft, bool isBettingAllowed)
    {
        if (timerText != null)
        {
            Timerr = secondsLeft;
        }
        timerText.text = (secondsLeft).ToString();
    }
    /// <summary>
    /// Re-arms the slot trigger; it does not stop a spin coroutine that is already running.
    /// </summary>
    void StartNewRound()
    {
        Debug.Log("spin stop");
        isSpinning = false;
        apiCalled = false;
    }

    /// <summary>
    /// The spin arguments are read only after GameLoadAPI finishes, so they carry the fields it
    /// just wrote; if the request failed or returned no data, the wheels spin to the previous
    /// values, which start at 0.
    /// </summary>
    IEnumerator GameLoadAPIAndSpin()
    {
        Debug.Log("step 2");

        yield return StartCoroutine(GameLoadAPI());
        yield return StartCoroutine(MultiWheelSpinRoutine(outerWinningNumber, middleWinningNumber, innerWinningNumber));
    }
    int outerWinningNumber;
    int middleWinningNumber;
    int innerWinningNumber;

    /// <summary>
    /// Spins all three wheels at once and waits for the slowest; rotation counts are 10, 8 and 6,
    /// with the middle wheel turning the other way.
    /// </summary>
    IEnumerator MultiWheelSpinRoutine(int outerWin, int middleWin, int innerWin)
    {
        Debug.Log("step 4");
        isSpinning = true;
        IEnumerator spinOuter;
        IEnumerator spinMiddle;
        IEnumerator spinInner;
        // On the first call, clears the trigger flags and Start_ before spinning, so the startup
        // spin does not block Update's trigger and every later call uses spinDuration.
        if (Start_)
        {
            spinOuter = SpinWheel(outerWheel, outerWin, 10, 1f, true);
            spinMiddle = SpinWheel(middleWheel, middleWin, 8, 1f, false);
            spinInner = SpinWheel(innerWheel, innerWin, 6, 1f, true);
            isSpinning = false;
            apiCalled = false;
            Start_ = false;
        }
        else
        {
            spinOuter = SpinWheel(outerWheel, outerWin, 10, spinDuration, true);
            spinMiddle = SpinWheel(middleWheel, middleWin, 8, spinDuration, false);
            spinInner = SpinWheel(innerWheel, innerWin, 6, spinDuration, true);
        }

        yield return StartCoroutine(RunParallel(spinOuter, spinMiddle, spinInner));

        isSpinning = false;
        Debug.Log($"Spin stopped ⇒ Outer: {outerWin}, Middle: {middleWin}, Inner: {innerWin}");
    }



    /// <summary>
    /// Lerps from the current angle to the given number of full turns plus the stop segment's
    /// angle, then snaps to that stop angle, the same orientation. With 10 segments and stopNumber
    /// 3: target 108°, 10 turns clockwise end at 3708° (3708 − 3600 = 108), and 8 turns the other
    /// way end at −2772°, also 108° modulo 360.
    /// </summary>
    IEnumerator SpinWheel(Transform wheel, int stopNumber, int rotations, float duration, bool clockwise)
    {
        float startAngle = wheel.eulerAngles.z;
        float degreesPerSegment = 360f / totalSegments;
        float targetAngle = stopNumber * degreesPerSegment;
        float direction = clockwise ? 1 : -1;

        float finalAngle = (rotations * 360f * direction) + targetAngle;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // The last frame can push t past 1; Mathf.Lerp clamps its factor to 0..1, and the snap
            // after the loop sets the end pose anyway.
            float t = elapsed / duration;
            float easedT = spinCurve.Evaluate(t);
            float currentAngle = Mathf.Lerp(startAngle, finalAngle, easedT);
            wheel.eulerAngles = new Vector3(0, 0, currentAngle);
            yield return null;
        }

        wheel.eulerAngles = new Vector3(0, 0, targetAngle);
    }

    /// <summary>
    /// Starts each routine as its own coroutine and polls once per frame until every completion
    /// flag is set; an empty argument list finishes at once.
    /// </summary>
    IEnumerator RunParallel(params IEnumerator[] routines)
    {
        bool[] finished = new bool[routines.Length];
        for (int i = 0; i < routines.Length; i++)
        {
            // A per-iteration copy is needed because the for variable is shared by all lambdas;
            // capturing i would make each callback write finished[routines.Length] and throw.
            int idx = i;
            StartCoroutine(WrapRoutine(routines[i], () => finished[idx] = true));
        }

        while (Array.Exists(finished, done => !done))
            yield return null;
    }

    /// <summary>
    /// Waits for the nested routine to complete, then signals completion through the callback.
    /// </summary>
    IEnumerator WrapRoutine(IEnumerator routine, Action onComplete)
    {
        yield return StartCoroutine(routine);
        onComplete?.Invoke();
    }

    IEnumerator GameLoadAPI()
    {
        Debug.Log("step 3");
        // Posts the stored token, or an empty string if none is stored, as a JSON body to Baseurl
        // plus load_game.
        string endpoint = Login.Baseurl;

        GameLoadRequest request = new GameLoadRequest
        {
            token = PlayerPrefs.GetString("user_token", "")
        };

        string json = JsonUtility.ToJson(request);
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);

        using (UnityWebRequest www = new UnityWebRequest(endpoint + "load_game", "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            Debug.Log(www.downloadHandler.text + "api");
            if (www.result == UnityWebRequest.Result.Success)
            {
                GameLoadResponse response = JsonUtility.FromJson<GameLoadResponse>(www.downloadHandler.text);

                // Status 4 or 8 clears every stored user key and loads the Login scene before any
                // winning field is written.
                if (response != null && (response.status == 4 || response.status == 8))
                {
                    PlayerPrefs.DeleteKey("user_token");
                    PlayerPrefs.DeleteKey("user_id");
                    PlayerPrefs.DeleteKey("user_wallet");
                    PlayerPrefs.DeleteKey("user_name");
                    PlayerPrefs.DeleteKey("user_mobile");
                    PlayerPrefs.Save();
                    SceneManager.LoadScene("Login");

                    yield break;
                }

                if (response != null && response.data != null && response.data.Length > 0)
                {
                    string winnerNumber = response.data[0].win_number;
                    // Outer and middle segments are the first and last characters of win_number:
                    // 37 gives outer 3 and middle 7, and a single digit 5 gives 5 for both; a
                    // non-digit or empty string throws before any field is written.
                    int outerWin = int.Parse(winnerNumber.Substring(0, 1));
                    int middleWin = int.Parse(winnerNumber.Substring(winnerNumber.Length - 1));
                    int innerWin = response.data[0].xvalue;

                    // Maps xvalue 2 to 6 onto odd inner segments 1, 3, 5, 7, 9; any other value, 1
                    // included, picks a random even segment 0, 2, 4, 6 or 8, since Random.Range
                    // with ints excludes the upper bound 5.
                    if (innerWin == 2)
                    {
                        innerWin = 1;
                    }
                    else if (innerWin == 3)
                    {
                        innerWin = 3;
                    }
                    else if (innerWin == 4)
                    {
                        innerWin = 5;
                    }
                    else if (innerWin == 5)
                    {
                        innerWin = 7;
                    }
                    else if (innerWin == 6)
                    {
                        innerWin = 9;
                    }
                    else
                    {
                        innerWin = UnityEngine.Random.Range(0, 5) * 2;
                    }
                    GameId = response.periodid;
                    Debug.Log(GameId + "gameid");



                    outerWinningNumber = outerWin;
                    middleWinningNumber = middleWin;
                    innerWinningNumber = innerWin;

                    // The delay matches the spin that starts right after this coroutine returns:
                    // spinDuration + 1, which is 7 s at the default, or 1 s during startup, when
                    // the spin also takes 1 s.
                    if (Start_)
                    {
                        StartCoroutine(UpdateNumbersAfterDelay(response, 1f));
                    }
                    else
                    {
                        StartCoroutine(UpdateNumbersAfterDelay(response, spinDuration + 1));
                    }
                }
            }
            else
            {
                Debug.LogError("GameLoad API Error: " + www.error);
            }
        }
    }

    /// <summary>
    /// Only started when data has at least one entry, so data[0] is present; labels for entries
    /// past data.Length keep their previous text.
    /// </summary>
    IEnumerator UpdateNumbersAfterDelay(GameLoadResponse response, float delay)
    {
        yield return new WaitForSeconds(delay);
        userwallet.text = response.user_wallet.ToString("0.00");
        UserWallet_ = response.user_wallet;
        Debug.Log(response.user_wallet.ToString() + "dfgresponse.user_wallet");
        winner.text = response.winner.ToString();
        innerr_ = response.winner;

        // Display X value based on response.xvalue
        int xValue = response.data[0].xvalue;
        if (response.data.Length >= 1)
        {
            last.text = response.data[0].win_number;
        }
        // xvalue 1 to 6 picks sprite X1 to X6; any other value shows X1.
        if (xValue == 1)
        {
            XImages.sprite =  X1;
        }
        else if (xValue == 2)
        {
            XImages.sprite =  X2;
        }
        else if (xValue == 3)
        {
            XImages.sprite =  X3;
        }
        else if (xValue == 4)
        {
            XImages.sprite =  X4;
        }
        else if (xValue == 5)
        {
            XImages.sprite =  X5;
        }
        else if (xValue == 6)
        {
            XImages.sprite =  X6;
        }
        else
        {
            XImages.sprite =  X1; // Default case
        }
        if (response.data.Length >= 1)
        {
            last1.text = $"{response.data[0].win_number} × {response.data[0].xvalue}";
        }
        if (response.data.Length >= 2)
        {
            last2.text = $"{response.data[1].win_number} × {response.data[1].xvalue}";
        }
        if (response.data.Length >= 3)
        {
            last3.text = $"{response.data[2].win_number} × {response.data[2].xvalue}";
        }
        if (response.data.Length >= 4)
        {
            last4.text = $"{response.data[3].win_number} × {response.data[3].xvalue}";
        }
        if (response.data.Length >= 5)
        {
            last5.text = $"{response.data[4].win_number} × {response.data[4].xvalue}";
        }
    }

    /// <summary>
    /// Sends the stored token to the winnerout endpoint; a missing token becomes an empty string.
    /// </summary>
    public void TakeAmount_()
    {
        string tokenString = PlayerPrefs.GetString("user_token");
        StartCoroutine(takeBalance(tokenString));
    }

    IEnumerator takeBalance(string token)
    {
        string endpoint = Login.Baseurl;


        TakeSend get = new TakeSend
        {
            token = token,
        };
        string json = JsonUtility.ToJson(get);

        using (UnityWebRequest www = new UnityWebRequest(endpoint + "winnerout", "POST"))
        {
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);
            www.uploadHandler = new UploadHandlerRaw(bodyRaw);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {

                string responseText = www.downloadHandler.text;

                TakeData responseData = JsonUtility.FromJson<TakeData>(responseText);
                Debug.Log(responseData + "response" + responseText);

                // Only status 1 updates anything; the label shows wallet plus winamount, so wallet
                // 100 and winamount 25.5 display 125.50, while PlayerPrefs keeps wallet alone
                // under user_wallet.
                if (responseData.status == 1)
                {
                    PlayerPrefs.SetFloat("user_wallet", responseData.wallet);
                    PlayerPrefs.SetFloat("winamount", responseData.winamount);
                    PlayerPrefs.SetFloat("winner", responseData.winner);
                    userwallet.text = (responseData.wallet + responseData.winamount).ToString("F2");
                    UserWallet_ = (responseData.wallet + responseData.winamount);
                    winner.text = responseData.winner.ToString("F0");
                    Debug.Log(responseData.message);
                    TakeAmount.text = "";
                    FindObjectOfType<Betting>().OpenHIde(responseData.message, 1);

                }
                else
                {
                    Debug.Log("Status is not 1");
                }
            }
            else
            {
                Debug.LogError("Error: " + www.error);
            }
        }


    }
}


/// <summary>
/// Request body for winnerout; takeBalance sets only token, so point is serialized with its default
/// 0.
/// </summary>
[System.Serializable]
public class TakeSend
{
    public string token;
    public float point;
}

/// <summary>
/// Parsed from the winnerout reply by JsonUtility, which fills fields whose names match JSON keys
/// and leaves the rest at their defaults.
/// </summary>
public class TakeData
{
    public int status;
    public float wallet;
    public float winner;
    public float winamount;
    public string message;
}


/// <summary>
/// One result entry; win_number supplies the outer and middle segments, and xvalue the inner
/// segment and multiplier sprite.
/// </summary>
[System.Serializable]
public class GameData
{
    public string periodid;
    public int xvalue;
    public string win_number;
}

/// <summary>
/// Reply from load_game; status 4 or 8 sends the player to Login, data[0] drives the spin, and
/// data[0] to data[4] fill the history labels.
/// </summary>
[System.Serializable]
public class GameLoadResponse
{
    public float user_wallet;
    public string periodid;
    public int status;
    public GameData[] data;
    public int winner;
}
