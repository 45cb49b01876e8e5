/*
 * Runs the timed betting round and holds every pending bet. A countdown from gameDuration closes
 * betting at the cutoff, starts the wheel at spinDuration, and starts a new round at zero. Bets
 * collect in selectedNumbers, pointsOnNumbers and seriesPoints, and totalBet keeps their running
 * sum. The balance is reduced only when OnBetOK confirms them. Awake sets up the boards, wheel,
 * coin selector and dialog with this instance, and they call back into it. BetDialog also writes
 * straight into the collections returned by the getters.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Per-number stake, split by how it was placed. Undoing a number removes the sum of both fields
/// from the total.
/// </summary>
[System.Serializable]
public class BetInfo
{
    public int coin = 0;    // Points bet using coins
    public int jodi = 0;    // Points bet using jodi maker
}

[System.Serializable]
public class SeriesBet
{
    public string key;
    public int value;
}

public enum GameState
{
    Betting,
    Spinning,
    Result
}

[System.Serializable]
public class GameResult
{
    public int winNumber;
    public int xValue;
}

public class GameManager : MonoBehaviour
{
    [Header("Game Settings")]
    public float gameDuration = 60f;  // 1 minute game cycle
    public float spinDuration = 7f;   // Time reserved for wheel spin
    public float bettingCutoffTime = 12f; // Time before spin when betting stops

    [Header("UI References")]
    public TextMeshProUGUI balanceText;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI winnerText;
    public TextMeshProUGUI currentWinnerText;
    public TextMeshProUGUI totalBetText;

    public Transform historyContainer;
    public GameObject historyItemPrefab;

    [Header("Game Boards")]
    public NumberBoard leftNumberBoard;
    public NumberBoard rightNumberBoard;
    public SeriesBoard leftSeriesBoard;
    public SeriesBoard rightSeriesBoard;

    [Header("Roulette Wheel")]
    public RouletteWheel rouletteWheel;

    [Header("Coin Selection")]
    public CoinSelector coinSelector;

    [Header("Bet Dialog")]
    public BetDialog betDialog;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip selectNumberClip;
    public AudioClip placeBetClip;
    public AudioClip spinWheelClip;

    // Game state
    private GameState gameState = GameState.Betting;
    private float currentTime;
    private bool isBettingAllowed = true;
    private bool isSpinning = false;
    private int totalBet = 0;
    private int currentWinner = 0;

    // Betting data
    private List<int> selectedNumbers = new List<int>();
    private Dictionary<int, BetInfo> pointsOnNumbers = new Dictionary<int, BetInfo>();
    private List<SeriesBet> seriesPoints = new List<SeriesBet>();
    private List<GameResult> gameHistory = new List<GameResult>();

    // Manager reference for singleton pattern
    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Starts at 1000 and is lowered only by OnBetOK. Pending bets are subtracted for display only.
    /// </summary>
    private int currentBalance = 1000; // Track player's balance

    private void Awake()
    {
        // The first instance keeps itself and sets up in Awake, so the boards are ready before
        // Start calls StartNewRound. Any later copy is destroyed without setting anything up.
        if (Instance == null)
        {
            Instance = this;
            InitializeGame();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        StartNewRound();
    }

    private void Update()
    {
        UpdateTimer();
    }

    private void InitializeGame()
    {
        gameState = GameState.Betting;
        currentTime = gameDuration;

        // Initialize boards
        leftNumberBoard.Initialize(this, NumberBoardSide.Left);
        rightNumberBoard.Initialize(this, NumberBoardSide.Right);
        leftSeriesBoard.Initialize(this, SeriesBoardSide.SeriesA);
        rightSeriesBoard.Initialize(this, SeriesBoardSide.SeriesB);

        // Initialize roulette wheel
        rouletteWheel.Initialize(this);

        // Initialize coin selector
        coinSelector.Initialize(this);

        // Initialize bet dialog
        betDialog.Initialize(this);

        UpdateUI();
    }

    private void UpdateTimer()
    {
        // Only one branch runs per frame. If one frame takes the time from 12.01 to 6.9, betting
        // closes on that frame and the spin starts on the next.
        currentTime -= Time.deltaTime;

        if (currentTime <= 0f)
        {
            currentTime = gameDuration;
            // StartNewRound clears isSpinning, so the next round can start its own spin.
            StartNewRound();
        }
        else if (currentTime <= bettingCutoffTime && isBettingAllowed)
        {
            isBettingAllowed = false;
            OnBettingClosed();
        }
        else if (currentTime <= spinDuration && !isSpinning)
        {
            StartSpin();
        }

        UpdateTimerDisplay();
    }

    private void UpdateTimerDisplay()
    {
        // Rounds up, so 11.2 seconds shows "12" in red. The 12 here is a literal and does not
        // follow bettingCutoffTime.
        int seconds = Mathf.CeilToInt(currentTime);
        timerText.text = seconds.ToString();

        if (seconds <= 12)
        {
            timerText.color = Color.red;
        }
        else
        {
            timerText.color = Color.white;
        }
    }

    public void OnNumberSelected(int number)
    {
        if (!isBettingAllowed) return;

        PlaySound(selectNumberClip);

        // Deselecting only takes the number out of the list. Points already on it, and totalBet,
        // stay as they were.
        if (selectedNumbers.Contains(number))
        {
            selectedNumbers.Remove(number);
        }
        else
        {
            selectedNumbers.Add(number);
            // Place bet with currently selected coin
            int selectedCoin = coinSelector.GetSelectedCoin();
            if (selectedCoin > 0)
            {
                // The number stays selected even if the bet is refused for lack of balance.
                PlaceCoinBet(number, selectedCoin);
            }
        }

        UpdateNumberBoards();
    }

    public void OnSeriesSelected(string seriesKey)
    {
        if (!isBettingAllowed) return;

        PlaySound(selectNumberClip);

        // Place bet on series with selected coin
        int selectedCoin = coinSelector.GetSelectedCoin();
        if (selectedCoin > 0)
        {
            PlaceSeriesBet(seriesKey, selectedCoin);
        }

        UpdateNumberBoards();
    }

    public void PlaceCoinBet(int number, int coinValue)
    {
        // The balance must cover all pending bets plus this coin. With 1000, 995 pending and a
        // coin of 10, the bet is refused.
        if (currentBalance < totalBet + coinValue)
        {
            // Not enough balance
            return;
        }

        if (!pointsOnNumbers.ContainsKey(number))
        {
            pointsOnNumbers[number] = new BetInfo();
        }

        pointsOnNumbers[number].coin += coinValue;
        totalBet += coinValue;
        UpdateUI();
    }

    public void PlaceSeriesBet(string seriesKey, int coinValue)
    {
        if (currentBalance < totalBet + coinValue)
        {
            // Not enough balance
            return;
        }

        // One entry per series key, so repeated taps add up on the same entry.
        SeriesBet existingBet = seriesPoints.FirstOrDefault(s => s.key == seriesKey);
        if (existingBet != null)
        {
            existingBet.value += coinValue;
        }
        else
        {
            seriesPoints.Add(new SeriesBet { key = seriesKey, value = coinValue });
        }

        totalBet += coinValue;
        UpdateUI();
    }

    /// <summary>
    /// Counts the bet dialog's whole calculated bet in the total, refused as a coin is when the
    /// balance can't cover it.
    /// </summary>
    public bool PlaceJodiBet(int points)
    {
        if (currentBalance < totalBet + points)
        {
            return false;
        }

        totalBet += points;
        UpdateUI();
        return true;
    }

    public void OnBetCombineMaker()
    {
        if (!isBettingAllowed) return;

        // Show the bet dialog instead of toggling combine mode
        betDialog.ShowDialog();
    }

    public void OnBetOK()
    {
        // Does nothing after the cutoff or when nothing is pending.
        if (!isBettingAllowed || totalBet == 0) return;

        PlaySound(placeBetClip);

        // Deduct balance
        currentBalance -= totalBet;

        // Bets are already placed, just confirm them
        CancelAllBets(); // Clear the maps after balance is deducted
        UpdateUI();
    }
    
    public void CancelAllBets()
    {
        selectedNumbers.Clear();
        pointsOnNumbers.Clear();
        seriesPoints.Clear();
        totalBet = 0;
        UpdateUI();
        UpdateNumberBoards();
    }

    public void CancelOneStep()
    {
        // Cancel the last bet made
        if (pointsOnNumbers.Count > 0)
        {
            // Number bets are undone before any series bet, one whole number per call, with its
            // coin and jodi points together.
            var lastBet = pointsOnNumbers.Last();
            int totalBetOnNumber = lastBet.Value.coin + lastBet.Value.jodi;
            totalBet -= totalBetOnNumber;
            selectedNumbers.Remove(lastBet.Key);
            pointsOnNumbers.Remove(lastBet.Key);
        }
        else if (seriesPoints.Count > 0)
        {
            var lastSeries = seriesPoints.Last();
            totalBet -= lastSeries.value;
            seriesPoints.Remove(lastSeries);
        }

        // Keeps the total from going below zero.
        totalBet = Mathf.Max(0, totalBet);
        UpdateUI();
        UpdateNumberBoards();
    }

    private void StartSpin()
    {
        if (isSpinning) return;

        isSpinning = true;
        gameState = GameState.Spinning;

        PlaySound(spinWheelClip);

        // Generate random results
        int winNumber = Random.Range(0, 100);
        int xValue = Random.Range(1, 7);

        rouletteWheel.StartSpin(winNumber, xValue, spinDuration);

        // Schedule result display
        Invoke(nameof(OnSpinComplete), spinDuration);
    }

    private void OnSpinComplete()
    {
        isSpinning = false;
        gameState = GameState.Result;

        // Get the result from roulette wheel
        GameResult result = rouletteWheel.GetCurrentResult();
        currentWinner = result.winNumber;

        // Add to history
        gameHistory.Insert(0, result);
        // Newest first, keeping at most five results.
        if (gameHistory.Count > 5)
        {
            gameHistory.RemoveAt(5);
        }

        UpdateUI();
        UpdateHistory();
    }

    /// <summary>
    /// Selections and bets are carried into the next round; the boards, switched off at the
    /// cutoff, are opened again.
    /// </summary>
    private void StartNewRound()
    {
        gameState = GameState.Betting;
        isBettingAllowed = true;
        isSpinning = false;
        currentTime = gameDuration;
        leftNumberBoard.SetInteractable(true);
        rightNumberBoard.SetInteractable(true);
        leftSeriesBoard.SetInteractable(true);
        rightSeriesBoard.SetInteractable(true);

        UpdateUI();
        // Don't clear selection immediately - let players see their previous bets
    }

    private void OnBettingClosed()
    {
        leftNumberBoard.SetInteractable(false);
        rightNumberBoard.SetInteractable(false);
        leftSeriesBoard.SetInteractable(false);
        rightSeriesBoard.SetInteractable(false);
    }

    public void UpdateNumberBoards()
    {
        leftNumberBoard.UpdateDisplay(selectedNumbers, pointsOnNumbers);
        rightNumberBoard.UpdateDisplay(selectedNumbers, pointsOnNumbers);
        // A series counts as selected while its value is above zero.
        List<string> selectedSeries = seriesPoints.Where(s => s.value > 0).Select(s => s.key).ToList();
        leftSeriesBoard.UpdateDisplay(selectedSeries, seriesPoints);
        rightSeriesBoard.UpdateDisplay(selectedSeries, seriesPoints);
    }

    private void UpdateUI()
    {
        // Shows the balance minus pending bets, so placing a bet lowers the figure before it is
        // confirmed.
        balanceText.text = (currentBalance - totalBet).ToString();
        totalBetText.text = totalBet.ToString();
        winnerText.text = currentWinner.ToString("00");
        // Before any spin the winner shows as "--"; a winning number of 0 shows as "00".
        currentWinnerText.text = gameHistory.Count == 0 ? "--" : currentWinner.ToString("00");
    }

    private void UpdateHistory()
    {
        // Clear existing history items
        foreach (Transform child in historyContainer)
        {
            Destroy(child.gameObject);
        }

        // Create new history items
        foreach (GameResult result in gameHistory)
        {
            GameObject historyItem = Instantiate(historyItemPrefab, historyContainer);
            var itemText = historyItem.GetComponent<TextMeshProUGUI>();
            // Example: number 7 with multiplier 3 shows "07 * 3".
            itemText.text = string.Format("{0:00} * {1}", result.winNumber, result.xValue);
        }
    }

    public bool IsBettingAllowed()
    {
        return isBettingAllowed;
    }

    /// <summary>
    /// Returns the live list itself, and BetDialog adds to it directly.
    /// </summary>
    public List<int> GetSelectedNumbers()
    {
        return selectedNumbers;
    }

    /// <summary>
    /// Returns the live dictionary. BetDialog adds jodi points through it, and those points skip
    /// PlaceCoinBet's balance check, being covered by PlaceJodiBet instead.
    /// </summary>
    public Dictionary<int, BetInfo> GetPointsOnNumbers()
    {
        return pointsOnNumbers;
    }

    public List<SeriesBet> GetSeriesPoints()
    {
        return seriesPoints;
    }

    private void PlaySound(AudioClip clip)
    {
        // Unity object checks treat a missing source or clip as false, so the sound is simply
        // skipped.
        if (audioSource && clip)
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
