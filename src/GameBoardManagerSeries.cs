/*
 * Builds one betting board of ten series buttons for side A or B. It passes clicks up to
 * GameManager and repaints selection and point badges on request. Initialize must run first: it
 * stores the manager and side, generates the keys, creates one SeriesCell per key under
 * gridContainer and picks the background sprite. A click travels from cell to board to
 * GameManager.OnSeriesSelected. GameManager pushes state back through UpdateDisplay and
 * SetInteractable, which the board passes on to every cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public enum SeriesBoardSide
{
    SeriesA,
    SeriesB
}

public class SeriesBoard: MonoBehaviour
{
    [Header("Board Settings")]
    public SeriesBoardSide boardSide;

    [Header("UI References")]
    public Transform gridContainer;
    public GameObject seriesCellPrefab;
    public Image backgroundImage;

    [Header("Background Images")]
    public Sprite leftSeriesSprite;
    public Sprite rightSeriesSprite;

    /// <summary>
    /// GenerateSeriesKeys fills this in display order, and CreateSeriesCells makes one cell per
    /// entry, so this list and seriesCells keep the same length and order.
    /// </summary>
    private List<string> seriesKeys = new List<string>();
    private List<SeriesCell> seriesCells = new List<SeriesCell>();
    private GameManager gameManager;
    /// <summary>
    /// OnSeriesCellClicked checks this flag, so clicks are dropped while it is false even if a
    /// cell's Button still fires.
    /// </summary>
    private bool isInteractable = true;

    public void Initialize(GameManager manager, SeriesBoardSide side)
    {
        gameManager = manager;
        boardSide = side;
        GenerateSeriesKeys();
        CreateSeriesCells();
        SetBackgroundImage();
    }

    /// <summary>
    /// Produces ten keys: the side letter followed by 1 to 9 and then 0. For example, i = 10 gives
    /// "A0", so the tenth cell reads 0 rather than 10.
    /// </summary>
    void GenerateSeriesKeys()
    {
        seriesKeys.Clear();

        if (boardSide == SeriesBoardSide.SeriesA)
        {
            // Series A: A1, A2, A3, ..., A0
            for (int i = 1; i <= 10; i++)
            {
                string key = (i == 10) ? "A0" : $"A{i}";
                seriesKeys.Add(key);
            }
        }
        else
        {
            // Series B: B1, B2, B3, ..., B0
            for (int i = 1; i <= 10; i++)
            {
                string key = (i == 10) ? "B0" : $"B{i}";
                seriesKeys.Add(key);
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch, so calling Initialize again replaces every cell rather than
    /// adding more.
    /// </summary>
    void CreateSeriesCells()
    {
        // Clear existing cells from the last, since each removal shifts the ones after it.
        for (int i = gridContainer.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(gridContainer.GetChild(i).gameObject);
        }

        seriesCells.Clear();

        // Set grid layout for 10 columns
        GridLayoutGroup gridLayout = gridContainer.GetComponent<GridLayoutGroup>();
        if (gridLayout != null)
        {
            // Ten columns with ten keys lays the board out as a single row.
            gridLayout.constraintCount = 10; // 10 columns
        }

        // Create series cells
        foreach (string seriesKey in seriesKeys)
        {
            GameObject cellObj = Instantiate(seriesCellPrefab, gridContainer);
            SeriesCell cell = cellObj.GetComponent<SeriesCell>();

            // A prefab without a SeriesCell still gets one, but the added component has no
            // assigned UI references and looks up its Button on the same object.
            if (cell == null)
            {
                cell = cellObj.AddComponent<SeriesCell>();
            }

            cell.Initialize(seriesKey, this);
            seriesCells.Add(cell);
        }
    }

    void SetBackgroundImage()
    {
        if (backgroundImage != null)
        {
            backgroundImage.sprite = (boardSide == SeriesBoardSide.SeriesA) ?
                leftSeriesSprite : rightSeriesSprite;
        }
    }

    // Called when a series cell is clicked
    public void OnSeriesCellClicked(string seriesKey)
    {
        // Drops the click while the board is disabled or before Initialize has set a manager.
        if (!isInteractable || gameManager == null) return;
        gameManager.OnSeriesSelected(seriesKey);
    }

    // Update all series cell displays
    public void UpdateDisplay(List<string> selectedSeries, List<SeriesBet> seriesPoints)
    {
        // A cell is selected when its key is in selectedSeries. Its points come from the first
        // SeriesBet with the same key, or 0 when none matches, which hides the badge.
        foreach (SeriesCell cell in seriesCells)
        {
            bool isSelected = selectedSeries.Contains(cell.GetSeriesKey());
            int points = 0;

            // Find points for this series
            SeriesBet seriesBet = seriesPoints.Find(s => s.key == cell.GetSeriesKey());
            if (seriesBet != null)
            {
                points = seriesBet.value;
            }

            cell.UpdateDisplay(isSelected, points);
        }
    }

    // Set whether this board is interactable
    public void SetInteractable(bool interactable)
    {
        isInteractable = interactable;

        foreach (SeriesCell cell in seriesCells)
        {
            cell.SetInteractable(interactable);
        }
    }
}

// SeriesCell component for individual series buttons
public class SeriesCell : MonoBehaviour
{
    /// <summary>
    /// Stores its key and parent board, forwards clicks to that board, and paints the selection
    /// colors and points badge.
    /// </summary>
    [Header("UI References")]
    public Button button;
    public TextMeshProUGUI seriesText;
    public GameObject pointsBadge;
    public TextMeshProUGUI pointsText;
    public Image backgroundImage;

    [Header("Colors")]
    public Color normalColor = Color.white;
    public Color selectedColor = Color.yellow;
    public Color disabledColor = Color.gray;

    private string seriesKey;
    private SeriesBoard parentBoard;
    private bool isSelected = false;

    public void Initialize(string key, SeriesBoard board)
    {
        seriesKey = key;
        parentBoard = board;

        if (button == null)
        {
            button = GetComponent<Button>();
        }

        // Clears listeners already on the button, such as ones from the prefab or an earlier
        // Initialize, so each click reaches the board once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => parentBoard.OnSeriesCellClicked(seriesKey));

        // Set display text
        if (seriesText != null)
        {
            seriesText.text = seriesKey.PadLeft(2, '0');
        }

        UpdateDisplay(false, 0);
    }

    /// <summary>
    /// Sets the background to the selected or normal color even on a disabled cell, so
    /// SetInteractable(false) must come after it to keep the gray.
    /// </summary>
    public void UpdateDisplay(bool selected, int points)
    {
        isSelected = selected;

        // Update background color
        if (backgroundImage != null)
        {
            backgroundImage.color = selected ? selectedColor : normalColor;
        }

        // Update series text color
        if (seriesText != null)
        {
            seriesText.color = selected ? Color.black : Color.white;
        }

        // Update points badge
        if (pointsBadge != null)
        {
            // The badge shows only for positive points. Zero or less hides it and leaves the old
            // text in place.
            pointsBadge.SetActive(points > 0);
            if (points > 0 && pointsText != null)
            {
                pointsText.text = points.ToString();
            }
        }
    }

    public void SetInteractable(bool interactable)
    {
        if (button != null)
        {
            button.interactable = interactable;
        }

        if (backgroundImage != null)
        {
            // Re-enabling restores the color from the last UpdateDisplay call through isSelected.
            backgroundImage.color = interactable ?
                (isSelected ? selectedColor : normalColor) :
                disabledColor;
        }
    }

    public string GetSeriesKey()
    {
        return seriesKey;
    }
}
