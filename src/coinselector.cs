/*
 * Builds one button per coin value, records which value is selected, and wires the two cancel
 * buttons to GameManager. Initialize must run first, because the cancel lambdas and bet placement
 * use the manager it stores. A click on a CoinButton calls back into OnCoinSelected, which
 * re-marks every button against the new value. GameManager reads GetSelectedCoin each time a
 * number or series is tapped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class CoinSelector : MonoBehaviour
{
    [Header("UI References")]
    public Transform coinContainer;
    public GameObject coinButtonPrefab;
    public Button cancelBetButton;
    public Button cancelAllBetsButton;

    [Header("Coin Settings")]
    public int[] availableCoins = { 1, 5, 10, 50, 100, 500, 1000, 5000 };
    [Header("Coin Images")]
    public Sprite[] coinSprites; // Assign coin images in inspector
    /// <summary>
    /// If this value is not in availableCoins, no button shows as selected, yet GetSelectedCoin
    /// still returns it.
    /// </summary>
    public int defaultSelectedCoin = 10;

    private int selectedCoinValue;
    private GameManager gameManager;
    private List<CoinButton> coinButtons = new List<CoinButton>();

    public void Initialize(GameManager manager)
    {
        gameManager = manager;
        selectedCoinValue = defaultSelectedCoin;
        CreateCoinButtons();
        SetupCancelButtons();
    }

    private void CreateCoinButtons()
    {
        // Clear existing buttons from the last, since each removal shifts the ones after it.
        for (int i = coinContainer.childCount - 1; i >= 0; i--)
        {
            // Destroying immediately rather than at the end of the frame means the container holds
            // only the new buttons from here on.
            DestroyImmediate(coinContainer.GetChild(i).gameObject);
        }
        coinButtons.Clear();

        // Create buttons for each coin value
        for (int i = 0; i < availableCoins.Length; i++)
        {
            int coinValue = availableCoins[i];
            GameObject buttonObj = Instantiate(coinButtonPrefab, coinContainer);

            CoinButton coinButton = buttonObj.GetComponent<CoinButton>();
            if (coinButton == null)
            {
                // The added component falls back to GetComponent<Button> in Initialize, so the
                // prefab needs a Button either way.
                coinButton = buttonObj.AddComponent<CoinButton>();
            }

            Sprite coinSprite = i < coinSprites.Length ? coinSprites[i] : null;
            coinButton.Initialize(coinValue, coinSprite, this);
            coinButtons.Add(coinButton);
        }

        UpdateCoinSelection();
    }

    private void SetupCancelButtons()
    {
        if (cancelBetButton != null)
        {
            cancelBetButton.onClick.RemoveAllListeners();
            // The lambdas read gameManager when clicked, so the manager stored by Initialize is
            // the one used.
            cancelBetButton.onClick.AddListener(() => gameManager.CancelOneStep());
        }

        if (cancelAllBetsButton != null)
        {
            cancelAllBetsButton.onClick.RemoveAllListeners();
            cancelAllBetsButton.onClick.AddListener(() => gameManager.CancelAllBets());
        }
    }

    public void OnCoinSelected(int coinValue)
    {
        selectedCoinValue = coinValue;
        UpdateCoinSelection();
    }

    private void UpdateCoinSelection()
    {
        foreach (CoinButton coinButton in coinButtons)
        {
            // Selection is matched by value, so two buttons with the same value would both light
            // up.
            bool isSelected = coinButton.GetCoinValue() == selectedCoinValue;
            coinButton.SetSelected(isSelected);
        }
    }

    public int GetSelectedCoin()
    {
        return selectedCoinValue;
    }
}

public class CoinButton : MonoBehaviour
{
    [Header("UI References")]
    public Button button;
    public Image coinImage;
    public TextMeshProUGUI coinValueText;
    public Image selectionIndicator;

    [Header("Selection Colors")]
    public Color normalColor = Color.white;
    public Color selectedColor = Color.yellow;

    private int coinValue;
    private CoinSelector coinSelector;
    private bool isSelected = false;

    public void Initialize(int value, Sprite sprite, CoinSelector selector)
    {
        coinValue = value;
        coinSelector = selector;

        if (button == null)
            button = GetComponent<Button>();

        button.onClick.RemoveAllListeners();
        // The lambda reads the coinValue field at click time, so it reports this button's value to
        // the selector.
        button.onClick.AddListener(() => coinSelector.OnCoinSelected(coinValue));

        // Set coin sprite
        if (coinImage != null && sprite != null)
        {
            coinImage.sprite = sprite;
        }

        // Set coin value text
        if (coinValueText != null)
        {
            coinValueText.text = coinValue.ToString();
        }

        // Initialize selection state
        SetSelected(false);
    }

    public void SetSelected(bool selected)
    {
        isSelected = selected;

        // Update selection indicator
        if (selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(selected);
        }

        // Change button color
        if (button != null)
        {
            // ColorBlock is a struct. It has to be copied, changed and assigned back, or the new
            // colour is lost.
            ColorBlock colors = button.colors;
            colors.normalColor = selected ? selectedColor : normalColor;
            button.colors = colors;
        }

        // Update text color
        if (coinValueText != null)
        {
            // The text colours are fixed here and are not taken from the inspector colour fields.
            coinValueText.color = selected ? Color.black : Color.white;
        }
    }

    public int GetCoinValue()
    {
        return coinValue;
    }

    public bool IsSelected()
    {
        return isSelected;
    }
}
