/*
 * Builds an ESC/POS receipt from the bet JSON and game ID held by a Records component in the
 * scene, saves it to PrintReceipt.txt under the persistent data path, and sends that file's text
 * to a Windows printer through RawPrinterHelper.SendStringToPrinter. FormatData1 turns a flat JSON
 * array of one-pair objects into one line per bet plus totals. OnPrintButtonClick runs format,
 * save and print in that order, and PrintFile reads the file back and does the sending.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

public class PrinterPage : MonoBehaviour
{
    /// <summary>
    /// The spooler queue name. It can be changed in the Inspector and must match an installed
    /// printer, or OpenPrinter fails and nothing prints.
    /// </summary>
    [SerializeField]
    private string printerName = "RP 3200 Plus_ch";

    // ESC/POS Commands
    private const string INIT_PRINTER = "\x1B@";
    private const string ALIGN_CENTER = "\x1B\x61\x01";
    private const string ALIGN_LEFT = "\x1B\x61\x00";
    private const string BOLD_ON = "\x1B\x45\x01";
    private const string BOLD_OFF = "\x1B\x45\x00";
    private const string FEED_PAPER = "\x1B\x64\x02";
    private const string CUT_PAPER = "\x1D\x56\x00";

    public void OnPrintButtonClick()
    {
        // Both values come from the first Records found in the scene. Records.ShowBet and
        // Records.GameIdGet set them, so a slip must have been opened before this button is
        // pressed.
        string data = FindObjectOfType<Records>().VIewMoreData;
        string gameId = FindObjectOfType<Records>().ViewGameId;

        string receipt = FormatData1(data, gameId);

        // Save to file
        string filePath = Path.Combine(Application.persistentDataPath, "PrintReceipt.txt");
        // The receipt, including its raw escape bytes, is kept in the file that is printed.
        File.WriteAllText(filePath, receipt, Encoding.UTF8);

        // The saved file is read back and printed, so the bytes sent are exactly the bytes written
        // to disk.
        PrintFile(filePath);
    }

    public string FormatData1(string jsonData, string gameid)
    {
        // STEP 1: Remove unwanted debug message if exists
        int debugIndex = jsonData.IndexOf("UnityEngine.Debug");
        // Everything from the first "UnityEngine.Debug" onward is cut off, so log text stuck after
        // the array cannot become a bet entry.
        if (debugIndex != -1)
        {
            jsonData = jsonData.Substring(0, debugIndex).Trim();
        }

        // STEP 2: Parse bets
        List<KeyValuePair<string, int>> betEntries = new List<KeyValuePair<string, int>>();
        // Worked example: [{"12":100},{"A3":50}] loses its outer brackets and splits on "},{" into
        // {"12":100 and "A3":50}. This only works when the objects have no spaces between them.
        string[] betEntriesArray = jsonData.Trim(new[] { '[', ']' }).Split(new[] { "},{" }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var entryStr in betEntriesArray)
        {
            // Removing braces and quotes leaves "12:100". An entry with a second colon, or with an
            // amount that is not an integer, fails the check below and is dropped without a
            // message.
            string[] kv = entryStr.Replace("{", "").Replace("}", "").Replace("\"", "").Split(':');
            if (kv.Length == 2 && int.TryParse(kv[1].Trim(), out int amount))
            {
                betEntries.Add(new KeyValuePair<string, int>(kv[0].Trim(), amount));
            }
        }

        // STEP 3: Print Format (Compact Version)
        StringBuilder sb = new StringBuilder();

        // The printer is reset before any layout command, so styling left over from an earlier job
        // cannot change the header.
        sb.Append(INIT_PRINTER);
        sb.Append(ALIGN_CENTER);
        sb.Append(BOLD_ON);
        sb.AppendLine("********************************");
        sb.AppendLine("         KHELO JEETO");
        sb.AppendLine("********************************");
        sb.Append(BOLD_OFF);
        sb.Append(ALIGN_LEFT);

        sb.AppendLine($"Game ID: {gameid}");
        sb.AppendLine($"Date: {DateTime.Now:dd/MM/yyyy HH:mm:ss}");
        sb.AppendLine("--------------------------------");
        sb.AppendLine("");

        int totalAmount = 0;
        int totalBets = 0;

        foreach (var bet in betEntries)
        {
            // The format {bet.Key,-10} left-aligns the key in ten columns. For example, "12" is
            // followed by eight spaces, which gives "Bet: 12         Amt: Rs. 100".
            sb.AppendLine($"Bet: {bet.Key,-10} Amt: Rs. {bet.Value}"); // ✅ Compact 1-line entry
            totalAmount += bet.Value;
            totalBets++;
        }

        sb.AppendLine("--------------------------------");
        sb.Append(BOLD_ON);
        sb.AppendLine($"Total Bets: {totalBets}");
        sb.AppendLine($"Total Amount: Rs. {totalAmount}");
        sb.Append(BOLD_OFF);
        sb.Append(ALIGN_CENTER);

        sb.AppendLine("********************************");
        sb.AppendLine("     Thank You! Good Luck!");
        sb.AppendLine("********************************");
        // Feed and cut come last, after all text, so the whole receipt is printed before the paper
        // is cut.
        sb.Append(FEED_PAPER);
        sb.Append(CUT_PAPER);

        return sb.ToString();
    }


    private void PrintFile(string filePath)
    {
        try
        {
            // Sent raw, so the printer itself reads the ESC/POS commands.
            if (RawPrinterHelper.SendStringToPrinter(printerName, File.ReadAllText(filePath, Encoding.UTF8)))
            {
                // Only success is logged here, because SendStringToPrinter logs each failure
                // itself.
                UnityEngine.Debug.Log("🖨️ Receipt file printed.");
            }
        }
        catch (Exception ex)
        {
            // File or spooler exceptions stop here and are logged, so a print failure does not
            // reach OnPrintButtonClick.
            UnityEngine.Debug.LogError("❌ Print failed: " + ex.Message);
        }
    }
}
