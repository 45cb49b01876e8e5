/*
 * Drives a board of fifty number buttons for the left or right side. Initialize stores the manager
 * and side, generates the numbers, creates one NumberCell per number under gridContainer and sets
 * the background sprite. The left board holds the first five of each ten and the right board the
 * last five, with 100 stored as 0. Together the two boards cover 1 to 99 plus 0. Clicks go from
 * cell to board to GameManager.OnNumberSelected. GameManager repaints the board through
 * UpdateDisplay and SetInteractable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public enum NumberBoardSide
{
    Left,
    Right
}

public class NumberBoard : MonoBehaviour
{
    [Header("Board Settings")]
    public NumberBoardSide boardSide;
    public int rows = 10;
    /// <summary>
    /// CreateNumberCells writes this into the grid's constraintCount. With the default of 5, the
    /// fifty cells form ten rows, one per group of ten.
    /// </summary>
    public int columns = 5;

    [Header("UI References")]
    public Transform gridContainer;
    public GameObject numberCellPrefab;
    public Image backgroundImage;

    [Header("Background Images")]
    public Sprite leftBoardSprite;
    public Sprite rightBoardSprite;

    private List<int> numbers = new List<int>();
    private List<NumberCell> numberCells = new List<NumberCell>();
    private GameManager gameManager;
    private bool isInteractable = true;

    public void Initialize(GameManager manager, NumberBoardSide side)
    {
        gameManager = manager;
        boardSide = side;
        GenerateNumbers();
        CreateNumberCells();
        SetBackgroundImage();
    }

    void GenerateNumbers()
    {
        numbers.Clear();

        // On the left side, i runs 1, 11, …, 91 and j adds 0 to 4, giving ten groups of five such
        // as 41 to 45.
        if (boardSide == NumberBoardSide.Left)
        {
            // Left board: first five numbers of each ten (1-5, 11-15, ..., 91-95)
            for (int i = 1; i <= 91; i += 10)
            {
                for (int j = 0; j < 5; j++)
                {
                    numbers.Add(i + j);
                }
            }
        }
        else
        {
            // Right board: last five numbers of each ten (6-10, 16-20, ..., 96-00)
            for (int i = 6; i <= 96; i += 10)
            {
                for (int j = 0; j < 5; j++)
                {

                    int num = i + j;
                    // The last right-hand group is 96 to 100, and 100 is stored as 0 to keep every
                    // value to two digits.
                    numbers.Add(num == 100 ? 0 : num); // 100 stored as 0
                }
            }
        }
    }

    /// <summary>
    /// Clears and recreates every cell, so a repeated Initialize leaves exactly one cell per
    /// number.
    /// </summary>
    void CreateNumberCells()
    {
        // Clear existing cells from the last, since each removal shifts the ones after it.
        for (int i = gridContainer.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(gridContainer.GetChild(i).gameObject);
        }

        numberCells.Clear();

        // Set grid layout
        GridLayoutGroup gridLayout = gridContainer.GetComponent<GridLayoutGroup>();
        if (gridLayout != null)
        {
            gridLayout.constraintCount = columns;
        }

        // Create number cells
        foreach (int num in numbers)
        {
            GameObject cellObj = Instantiate(numberCellPrefab, gridContainer);
            NumberCell cell = cellObj.GetComponent<NumberCell>();

            if (cell == null)
            {
                cell = cellObj.AddComponent<NumberCell>();
            }

            cell.Initialize(num, this);
            numberCells.Add(cell);
        }
    }

    void SetBackgroundImage()
    {
        if (backgroundImage != null)
        {
            backgroundImage.sprite = (boardSide == NumberBoardSide.Left) ?
                leftBoardSprite : rightBoardSprite;
        }
    }

    // Called when a number cell is clicked
    public void OnNumberCellClicked(int number)
    {
        // Ignores clicks while disabled or before Initialize has set a manager.
        if (!isInteractable || gameManager == null) return;
        gameManager.OnNumberSelected(number);
    }

    // Update all number cell displays
    public void UpdateDisplay(List<int> selectedNumbers, Dictionary<int, BetInfo> pointsOnNumbers)
    {
        foreach (NumberCell cell in numberCells)
        {
            bool isSelected = selectedNumbers.Contains(cell.GetNumber());
            int points = 0;

            // A number's points are its BetInfo coin plus jodi. For example, coin 10 and jodi 5
            // give a badge of 15. A number with no entry gets 0.
            if (pointsOnNumbers.ContainsKey(cell.GetNumber()))
            {
                BetInfo betInfo = pointsOnNumbers[cell.GetNumber()];
                points = betInfo.coin + betInfo.jodi;
            }
            cell.UpdateDisplay(isSelected, points);
        }
    }

    // Set whether this board is interactable
    public void SetInteractable(bool interactable)
    {
        isInteractable = interactable;

        foreach (NumberCell cell in numberCells)
        {
            cell.SetInteractable(interactable);
        }
    }
}

// NumberCell component for individual number buttons
public class NumberCell : MonoBehaviour
{
    /// <summary>
    /// Stores its number and parent board, forwards clicks to that board, and paints its selection
    /// colors and points badge.
    /// </summary>
    [Header("UI References")]
    public Button button;
    public TextMeshProUGUI numberText;
    public GameObject pointsBadge;
    public TextMeshProUGUI pointsText;
    public Image backgroundImage;

    [Header("Colors")]
    public Color normalColor = Color.white;
    public Color selectedColor = Color.yellow;
    public Color disabledColor = Color.gray;

    private int number;
    private NumberBoard parentBoard;
    private bool isSelected = false;

    public void Initialize(int num, NumberBoard board)
    {
        number = num;
        parentBoard = board;

        if (button == null)
        {
            button = GetComponent<Button>();
        }
        // Removes listeners from the prefab or an earlier Initialize, so a click reports to this
        // board once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => parentBoard.OnNumberCellClicked(number));
        string displayText;

        // On the right board, 0 stands for 100 and shows "00". Other numbers are padded to two
        // digits, so 5 shows "05".
        if (number == 0 && board.boardSide == NumberBoardSide.Right)
        {
            displayText = "00";
        }
        else
        {
            displayText = number.ToString("00");
        }
        if (numberText != null)
        {
            numberText.text = displayText;
        }

        UpdateDisplay(false, 0);
    }

    /// <summary>
    /// Resets the background to the selected or normal color even while disabled, so
    /// SetInteractable(false) must follow it to keep the gray.
    /// </summary>
    public void UpdateDisplay(bool selected, int points)
    {
        isSelected = selected;

        // Update background color
        if (backgroundImage != null)
        {
            backgroundImage.color = selected ? selectedColor : normalColor;
        }
        // Update number text color
        if (numberText != null)
        {
            numberText.color = selected ? Color.black : Color.white;
        }
        // Update points badge
        if (pointsBadge != null)
        {
            // A badge appears only for points above zero; otherwise it is hidden and its text is
            // left unchanged.
            pointsBadge.SetActive(points > 0);
            if (points > 0 && pointsText != null)
            {
                pointsText.text = points.ToString();
            }
        }
    }

    public void SetInteractable(bool interactable)
    {
        // Update button interactability
        if (button != null)
        {
            button.interactable = interactable;
        }
        // Update visual appearance
        if (backgroundImage != null)
        {
            // When re-enabled, the color comes from isSelected as set by the last UpdateDisplay.
            backgroundImage.color = interactable ?
                (isSelected ? selectedColor : normalColor) :
                disabledColor;
        }
    }

    public int GetNumber()
    {
        return number;
    }
}
