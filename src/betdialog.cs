/*
 * Turns the dialog's inputs into a list of two-digit number strings, prices them as count times
 * points, and places them through GameManager. Initialize wires the buttons and toggles, and
 * ShowDialog clears the inputs. The calculate button runs CalculateBet, which passes the strings
 * to GenerateJodis and then to ApplyJodiBets. ApplyJodiBets first asks PlaceJodiBet to reserve the
 * whole cost. Only after that does it write jodi points straight into the collections GameManager
 * returns from its getters, then refresh the boards.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// A snapshot of the dialog's inputs taken each time the bet is calculated. makerType holds either
/// "jodi" or "combine".
/// </summary>
[System.Serializable]
public class BetDialogData
{
    public string makerType = "combine";
    public string valueA = "";
    public string valueB = "";
    public int points = 0;
    public bool self = false;
}

public class BetDialog : MonoBehaviour
{
    [Header("Dialog References")]
    public GameObject dialogPanel;
    public Button closeButton;
    public Button calculateButton;

    [Header("Maker Type Selection")]
    public Toggle combineToggle;
    public Toggle jodiToggle;

    [Header("Input Fields")]
    public TMP_InputField valueAInput;
    public TMP_InputField valueBInput;
    public TMP_InputField pointsInput;
    public Toggle selfToggle;

    [Header("Result Display")]
    public TextMeshProUGUI totalNumbersText;
    public TextMeshProUGUI calculatedBetText;

    [Header("Value B Container")]
    public GameObject valueBContainer;

    [Header("Self Container")]
    public GameObject selfContainer;

    private GameManager gameManager;
    private BetDialogData currentData;

    /// <summary>
    /// GameManager calls this from its own setup, before any ShowDialog, so gameManager is set
    /// before a bet can be applied.
    /// </summary>
    public void Initialize(GameManager manager)
    {
        gameManager = manager;
        SetupUI();
        dialogPanel.SetActive(false);
    }

    private void SetupUI()
    {
        // Setup button listeners
        if (closeButton != null)
        {
            // Listeners are cleared first so that a repeated Initialize does not register
            // CalculateBet twice, which would place every bet twice.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(HideDialog);
        }

        if (calculateButton != null)
        {
            calculateButton.onClick.RemoveAllListeners();
            calculateButton.onClick.AddListener(CalculateBet);
        }

        // Setup toggle listeners
        if (combineToggle != null)
        {
            combineToggle.onValueChanged.RemoveAllListeners();
            // Both toggles share one handler, which ignores the bool and re-reads the toggle
            // states, so on and off events give the same result.
            combineToggle.onValueChanged.AddListener(OnMakerTypeChanged);
        }

        if (jodiToggle != null)
        {
            jodiToggle.onValueChanged.RemoveAllListeners();
            jodiToggle.onValueChanged.AddListener(OnMakerTypeChanged);
        }

        // Set default selection
        if (combineToggle != null)
            combineToggle.isOn = true;

        UpdateMakerTypeUI();
    }

    public void ShowDialog()
    {
        dialogPanel.SetActive(true);
        ClearInputs();
    }

    public void HideDialog()
    {
        dialogPanel.SetActive(false);
    }

    private void OnMakerTypeChanged(bool value)
    {
        UpdateMakerTypeUI();
    }

    private void UpdateMakerTypeUI()
    {
        // Jodi mode applies only when jodiToggle exists and is on. Every other state counts as
        // combine, matching GetMakerType.
        bool isJodi = jodiToggle != null && jodiToggle.isOn;

        // Show/hide Value B only for jodi mode
        if (valueBContainer != null)
        {
            valueBContainer.SetActive(isJodi);
        }

        // Show/hide self toggle only for combine mode
        if (selfContainer != null)
        {
            selfContainer.SetActive(!isJodi);
        }
    }

    /// <summary>
    /// Each press recalculates and also applies. Pressing twice adds the same jodi points to each
    /// number a second time.
    /// </summary>
    private void CalculateBet()
    {
        currentData = new BetDialogData
        {
            makerType = GetMakerType(),
            valueA = valueAInput != null ? valueAInput.text : "",
            valueB = valueBInput != null ? valueBInput.text : "",
            points = GetPointsValue(),
            self = selfToggle != null && selfToggle.isOn
        };

        List<string> generatedJodis = GenerateJodis(currentData);
        int totalNumbers = generatedJodis.Count;
        // Example: combine mode with "123", self off, gives 6 numbers. With 10 points that is a
        // total of 60.
        int totalBet = totalNumbers * currentData.points;

        // Update display
        if (totalNumbersText != null)
        {
            totalNumbersText.text = totalNumbers.ToString();
        }

        if (calculatedBetText != null)
        {
            calculatedBetText.text = totalBet.ToString();
        }

        // Apply the bets to game manager
        if (totalNumbers > 0 && currentData.points > 0)
        {
            ApplyJodiBets(generatedJodis, currentData.points);
        }
    }

    private string GetMakerType()
    {
        if (jodiToggle != null && jodiToggle.isOn)
            return "jodi";
        else if (combineToggle != null && combineToggle.isOn)
            return "combine";

        return "combine";
    }

    private int GetPointsValue()
    {
        // Empty or non-numeric text gives 0. A negative entry such as "-5" parses, but the points
        // > 0 check in CalculateBet keeps it from being placed.
        if (pointsInput != null && int.TryParse(pointsInput.text, out int points))
            return points;

        return 0;
    }

    private List<string> GenerateJodis(BetDialogData data)
    {
        List<string> jodis = new List<string>();

        // Jodi mode pairs every digit of A with every digit of B, skipping non-digits and repeats.
        // A "12" and B "34" give 13, 14, 23, 24. A "11" and B "3" give just 13.
        if (data.makerType == "jodi")
        {
            // For jodi mode: combine value A with each digit of value B
            string valueA = data.valueA;
            string valueB = data.valueB;

            foreach (char digitA in valueA)
            {
                if (char.IsDigit(digitA))
                {
                    foreach (char digitB in valueB)
                    {
                        if (char.IsDigit(digitB))
                        {
                            string jodi = digitA.ToString() + digitB.ToString();
                            if (!jodis.Contains(jodi))
                                jodis.Add(jodi);
                        }
                    }
                }
            }
        }
        else
        {
            // For combine mode: create combinations of digits within the same number
            string inputValue = data.valueA;
            // Combine mode reads only A and keeps its distinct digits in first-seen order. "1223"
            // gives 1, 2, 3, then 12, 13, 21, 23, 31, 32. With self on, 11, 22 and 33 are added:
            // n*(n-1) numbers without self, n*n with it.
            List<char> digits = new List<char>();

            foreach (char digit in inputValue)
            {
                if (char.IsDigit(digit) && !digits.Contains(digit))
                    digits.Add(digit);
            }

            // Generate combinations
            for (int i = 0; i < digits.Count; i++)
            {
                for (int j = 0; j < digits.Count; j++)
                {
                    // Skip self combinations if self is false
                    if (!data.self && i == j)
                        continue;

                    string jodi = digits[i].ToString() + digits[j].ToString();
                    if (!jodis.Contains(jodi))
                        jodis.Add(jodi);
                }
            }
        }

        return jodis;
    }

    private void ApplyJodiBets(List<string> jodis, int points)
    {
        // The whole cost is checked at once. If the balance can't cover it, nothing is recorded,
        // though the labels already show the calculated totals.
        if (!gameManager.PlaceJodiBet(jodis.Count * points))
        {
            return;
        }

        foreach (string jodi in jodis)
        {
            // Parsing drops a leading zero, so "07" is stored under number 7.
            if (int.TryParse(jodi, out int number))
            {
                // Add to game manager's betting system
                if (!gameManager.GetPointsOnNumbers().ContainsKey(number))
                {
                    // Entries are created on demand. Jodi points go into their own field apart
                    // from coin points, and CancelOneStep adds the two together.
                    gameManager.GetPointsOnNumbers()[number] = new BetInfo();
                }

                // Adds to any jodi points already on this number from earlier presses.
                gameManager.GetPointsOnNumbers()[number].jodi += points;

                // Add to selected numbers if not already selected
                if (!gameManager.GetSelectedNumbers().Contains(number))
                {
                    // The Contains check keeps the selection list free of duplicates, which
                    // OnNumberSelected relies on when it toggles membership.
                    gameManager.GetSelectedNumbers().Add(number);
                }
            }
        }

        gameManager.UpdateNumberBoards();
    }

    /// <summary>
    /// The maker-type toggles are not reset, so the dialog reopens in the last mode used.
    /// </summary>
    private void ClearInputs()
    {
        if (valueAInput != null) valueAInput.text = "";
        if (valueBInput != null) valueBInput.text = "";
        if (pointsInput != null) pointsInput.text = "";
        if (selfToggle != null) selfToggle.isOn = false;

        if (totalNumbersText != null) totalNumbersText.text = "0";
        if (calculatedBetText != null) calculatedBetText.text = "0";
    }
}
