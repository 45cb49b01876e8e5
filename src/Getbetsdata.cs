/*
 * Relays text from clicked UI elements to the scene's Records component. Each method looks Records
 * up again with FindObjectOfType and passes the text on. Only BetsData logs an error when no
 * Records exists; the others do nothing.
 */
using UnityEngine;
using TMPro;

public class Getbetsdata : MonoBehaviour
{
    public void BetsData(TextMeshProUGUI value)
    {   
        
        Debug.Log(value.text);
        //if this data BetNumber
        string BetNumber = value.text;
        Records records = FindObjectOfType<Records>();
        if (records != null)
        {
            records.ShowBet(BetNumber);
        }
        else
        {
            Debug.LogError("⚠️ Records script not found in scene!");
        }
    }

    /// <summary>
    /// obj must carry a TextMeshProUGUI itself, not only in its children, or GetComponent returns
    /// null and reading text throws; the same holds for the three methods below.
    /// </summary>
    public void GetGameid(GameObject obj)
    {
        string txt = obj.GetComponent<TextMeshProUGUI>().text;

        Records records = FindObjectOfType<Records>();
        if (records != null)
        {
            records.GameIdGet(txt);
        }
    }

    public void GetBetAmount(GameObject obj)
    {
        string txt = obj.GetComponent<TextMeshProUGUI>().text;

        Records records = FindObjectOfType<Records>();
        if (records != null)
        {
            records.BetAmountGet(txt);
        }
    }


    public void GetWinAmount(GameObject obj)
    {
        string txt = obj.GetComponent<TextMeshProUGUI>().text;

        Records records = FindObjectOfType<Records>();
        if (records != null)
        {
            records.WinAmountGet(txt);
        }
    }

    public void GetWinNumber(GameObject obj)
    {
        string txt = obj.GetComponent<TextMeshProUGUI>().text;

        Records records = FindObjectOfType<Records>();
        if (records != null)
        {
            records.WinNumber_(txt);
        }
    }
}
