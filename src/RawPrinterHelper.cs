/*
 * Sends text as a RAW print job to a named Windows printer through the winspool API, and formats
 * two kinds of bet receipt for it. SendStringToPrinter opens the printer, starts a document and a
 * page, writes one ANSI buffer, and then ends the page and the document. Its finally block frees
 * the buffer and closes the handle when they were acquired. DataPass prints a plain-text receipt
 * built from a dictionary, and DataPass1 prints an ESC/POS receipt parsed from a JSON string. Both
 * first check that the printer can be opened. TestPrint drives DataPass with fixed sample bets.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;

public class RawPrinterHelper : MonoBehaviour
{
    /// <summary>
    /// The queue name used by the instance methods. It can be changed in the Inspector, and the
    /// static methods take the name as a parameter instead.
    /// </summary>
    [SerializeField] 
    private string printerName = "RP 3200 Plus_ch";
    
    // ESC/POS Commands
    private const string ESC = "\x1B";
    private const string INIT_PRINTER = "\x1B@";
    private const string ALIGN_CENTER = "\x1B\x61\x01";
    private const string ALIGN_LEFT = "\x1B\x61\x00";
    private const string BOLD_ON = "\x1B\x45\x01";
    private const string BOLD_OFF = "\x1B\x45\x00";
    /// <summary>
    /// This class cuts with a different command from PrinterPage, and FormatData1 sends it after
    /// the feed.
    /// </summary>
    private const string CUT_PAPER = "\x1B\x69";
    /// <summary>
    /// The feed here is three plain line breaks and not a printer command, so it works even without
    /// ESC/POS support.
    /// </summary>
    private const string FEED_PAPER = "\n\n\n";

    /// <summary>
    /// Matches the native DOC_INFO_1 layout that StartDocPrinter expects at level 1. Field order
    /// matters, and each string is marshalled as an ANSI pointer to match the ANSI entry point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DOCINFOA
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
        [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
        /// <summary>
        /// Set to "RAW" below, so the spooler passes the bytes to the printer unchanged. That is
        /// how the ESC/POS commands in FormatData1 reach the device.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
    }

    /// <summary>
    /// The ANSI entry points pair with the ANSI DOCINFOA. SetLastError makes
    /// Marshal.GetLastWin32Error in the failure branches report the code from this call.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
    public static extern bool OpenPrinter(string printerName, out IntPtr hPrinter, IntPtr pd);

    [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true)]
    public static extern bool ClosePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
    public static extern bool StartDocPrinter(IntPtr hPrinter, int level, ref DOCINFOA di);

    [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true)]
    public static extern bool EndDocPrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true)]
    public static extern bool StartPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true)]
    public static extern bool EndPagePrinter(IntPtr hPrinter);

    /// <summary>
    /// Takes an unmanaged buffer and a byte count. dwWritten returns how many bytes the spooler
    /// accepted.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true)]
    public static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

    /// <summary>
    /// Returns true only if every step up to WritePrinter succeeds. Each failure is logged with its
    /// Win32 error code and gives false instead of throwing.
    /// </summary>
    public static bool SendStringToPrinter(string printerName, string text)
    {
        // Both start at zero so the finally block frees or closes only what was actually acquired.
        IntPtr hPrinter = IntPtr.Zero;
        IntPtr pBytes = IntPtr.Zero;

        try
        {
            // A null pOutputFile sends the job to the printer and not to a file.
            DOCINFOA di = new DOCINFOA
            {
                pDocName = "Unity Receipt Print",
                pDataType = "RAW",
                pOutputFile = null
            };

            // Open printer connection
            if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
            {
                // No document has started yet, so the only cleanup needed is the handle close in
                // finally.
                UnityEngine.Debug.LogError($"⚠️ Failed to open printer: {printerName}. Error Code: {Marshal.GetLastWin32Error()}");
                return false;
            }

            // Start document
            if (!StartDocPrinter(hPrinter, 1, ref di))
            {
                // A document that failed to start needs no EndDocPrinter call; finally still
                // closes the handle.
                UnityEngine.Debug.LogError($"⚠️ Failed to start document. Error Code: {Marshal.GetLastWin32Error()}");
                return false;
            }

            // Start page
            if (!StartPagePrinter(hPrinter))
            {
                UnityEngine.Debug.LogError($"⚠️ Failed to start page. Error Code: {Marshal.GetLastWin32Error()}");
                // The document did start, so it is ended before returning. This keeps StartDoc and
                // EndDoc balanced for the spooler.
                EndDocPrinter(hPrinter);
                return false;
            }

            // Convert text to bytes
            pBytes = Marshal.StringToCoTaskMemAnsi(text);

            // Write to printer
            if (!WritePrinter(hPrinter, pBytes, text.Length, out int written))
            {
                // The page and document are ended in the reverse order from how they were started.
                UnityEngine.Debug.LogError($"⚠️ Failed to write to printer. Error Code: {Marshal.GetLastWin32Error()}");
                EndPagePrinter(hPrinter);
                EndDocPrinter(hPrinter);
                return false;
            }

            // End page and document
            EndPagePrinter(hPrinter);
            // The return values of EndPagePrinter and EndDocPrinter are not checked, so a true
            // result only means the write succeeded.
            EndDocPrinter(hPrinter);

            // written is the byte count that WritePrinter reported.
            UnityEngine.Debug.Log($"✅ Successfully printed {written} bytes to {printerName}");
            return true;
        }
        catch (Exception ex)
        {
            // Marshalling or interop exceptions end up here. The finally block still runs
            // afterwards.
            UnityEngine.Debug.LogError("⚠️ Print exception: " + ex.Message);
            return false;
        }
        finally
        {
            // Free allocated memory
            if (pBytes != IntPtr.Zero)
                Marshal.FreeCoTaskMem(pBytes);

            // Close printer
            if (hPrinter != IntPtr.Zero)
                ClosePrinter(hPrinter);
        }
    }

    public bool IsPrinterAvailable()
    {
        // Uses the Inspector printerName field.
        return IsPrinterAvailable(printerName);
    }

    /// <summary>
    /// Here "available" means only that OpenPrinter succeeds for the name. The handle is closed
    /// again right away and nothing is printed.
    /// </summary>
    public static bool IsPrinterAvailable(string printerName)
    {
        if (OpenPrinter(printerName, out IntPtr hPrinter, IntPtr.Zero))
        {
            // The probe handle is closed at once, so each check leaves no open connection.
            ClosePrinter(hPrinter);
            UnityEngine.Debug.Log("✅ Printer '" + printerName + "' is available");
            return true;
        }

        UnityEngine.Debug.LogWarning($"⚠️ Printer '{printerName}' not found or not connected. Error Code: {Marshal.GetLastWin32Error()}");
        return false;
    }

    /// <summary>
    /// Checks availability, formats, and sends in that order. An unavailable printer stops the job
    /// before any formatting, and the outcome is only logged, never returned.
    /// </summary>
    public void DataPass(System.Collections.Generic.Dictionary<string, int> dict, string gameid)
    {
        if (!IsPrinterAvailable())
        {
            UnityEngine.Debug.LogError("❌ Cannot print: Printer not available");
            return;
        }

        // Plain text with no ESC/POS commands, so the receipt prints the same on any printer that
        // accepts raw text.
        string receipt = FormatData(dict, gameid);
        bool success = SendStringToPrinter(printerName, receipt);

        if (success)
        {
            UnityEngine.Debug.Log("✅ Receipt printed successfully for Game ID: " + gameid);
        }
        else
        {
            UnityEngine.Debug.LogError("❌ Failed to print receipt for Game ID: " + gameid);
        }
    }

    /// <summary>
    /// Lays out a receipt 32 characters wide. Bets are printed two to a line in dictionary
    /// enumeration order, followed by their count and summed amount.
    /// </summary>
    public string FormatData(System.Collections.Generic.Dictionary<string, int> dict, string gameid)
    {
        StringBuilder sb = new StringBuilder();

        // for unform like (48mm) printer
        sb.AppendLine("********************************");
        sb.AppendLine("         SAB KHELO SAB JEETO");
        sb.AppendLine("********************************");
        sb.AppendLine("Game ID : " + gameid);
        // The format "hh" with "tt" gives 12-hour time, for example 03:05:09 PM.
        sb.AppendLine("Date    : " + DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt"));
        sb.AppendLine("--------------------------------");        
        int totalAmount = 0;
        int totalBets = 0;


        // Holds one fixed-width cell per bet; the loop after this one pairs them into lines.
        System.Collections.Generic.List<string> formattedList = new System.Collections.Generic.List<string>();

        foreach (var item in dict)
        {
            // Keys shorter than four characters are padded, for example "12" becomes "12  ".
            // Longer keys are kept whole and push the second column to the right.
            string key = item.Key.PadRight(4);
            // "Rs. 100" has 7 characters and is padded to 8. With the key and a space, a cell is
            // 13 characters, so two cells plus the 3-space gap make 29, which fits in 32.
            string amount = ("Rs. " + item.Value).PadRight(8);
            formattedList.Add($"{key} {amount}");
            totalAmount += item.Value;
            totalBets++;
        }

        // 2 column format me print karna
        for (int i = 0; i < formattedList.Count; i += 2)
        {
            // Cells pair up two per line. An odd last cell goes on its own line, so 4 bets give 2
            // lines and 5 bets give 3.
            if (i + 1 < formattedList.Count)
                sb.AppendLine($"{formattedList[i]}   {formattedList[i + 1]}");
            else
                sb.AppendLine(formattedList[i]);
        }

        sb.AppendLine("--------------------------------");
        sb.AppendLine($"Total Bets   : {totalBets}");
        sb.AppendLine($"Total Amount : Rs. {totalAmount}");
        sb.AppendLine("--------------------------------");
        sb.AppendLine("   Thank You! Good Luck!");
        sb.AppendLine("--------------------------------");
        // Seven blank lines feed the paper out, because this receipt sends no feed or cut command.
        sb.AppendLine("");
        sb.AppendLine("");
        sb.AppendLine("");
        sb.AppendLine("");
        sb.AppendLine("");
        sb.AppendLine("");
        sb.AppendLine("");
        

        return sb.ToString();
    }

    /// <summary>
    /// Same flow as DataPass, but the bets come from a JSON string and the result is the ESC/POS
    /// layout from FormatData1.
    /// </summary>
    public void DataPass1(string jsonData, string gameid)
    {
        if (!IsPrinterAvailable())
        {
            UnityEngine.Debug.LogError("❌ Cannot print: Printer not available");
            return;
        }

        string receipt = FormatData1(jsonData, gameid);
        bool success = SendStringToPrinter(printerName, receipt);

        if (success)
        {
            UnityEngine.Debug.Log("✅ Receipt printed successfully for Game ID: " + gameid);
        }
        else
        {
            UnityEngine.Debug.LogError("❌ Failed to print receipt for Game ID: " + gameid);
        }
    }

    /// <summary>
    /// Parses the JSON the same way as PrinterPage.FormatData1, but prints the bets in two columns,
    /// uses "Rs" without a dot, and leaves out the date.
    /// </summary>
    public string FormatData1(string jsonData, string gameid)
    {
        // Anything from the first "UnityEngine.Debug" on is dropped, so appended log text cannot
        // be parsed as bets.
        int debugIndex = jsonData.IndexOf("UnityEngine.Debug");
        if (debugIndex != -1)
        {
            jsonData = jsonData.Substring(0, debugIndex).Trim();
        }

        List<KeyValuePair<string, int>> betEntries = new List<KeyValuePair<string, int>>();

        // Split JSON entries
        string[] betEntriesArray = jsonData.Trim(new[] { '[', ']' }).Split(new[] { "},{" }, StringSplitOptions.RemoveEmptyEntries);

        // For example, the pieces {"12":100 and "A3":50} become the pairs ("12",100) and ("A3",50)
        // once braces and quotes are removed.
        foreach (var entryStr in betEntriesArray)
        {
            // Extract bet and amount
            string[] kv = entryStr.Replace("{", "").Replace("}", "").Replace("\"", "").Split(':');
            // Entries that do not split into exactly two parts, or whose amount is not an integer,
            // are skipped without any message.
            if (kv.Length == 2 && int.TryParse(kv[1].Trim(), out int amount))
            {
                betEntries.Add(new KeyValuePair<string, int>(kv[0].Trim(), amount));
            }
        }

        StringBuilder sb = new StringBuilder();

        // The reset comes first, so bold or alignment left over from a previous job cannot affect
        // this receipt.
        sb.Append(INIT_PRINTER);
        sb.Append(ALIGN_CENTER);

        sb.Append(BOLD_ON);
        sb.AppendLine("********************************");
        sb.AppendLine("         SAB KHELO SAB JEETO");
        sb.AppendLine("********************************");
        sb.Append(BOLD_OFF);
        sb.Append(ALIGN_LEFT);

        sb.AppendLine("Game ID : " + gameid);
        sb.AppendLine("--------------------------------");
        sb.AppendLine("");
        

        int totalAmount = 0;
        int totalBets = 0;

        

        // Prepare formatted bet entries
        List<string> formattedList = new List<string>();

        foreach (var bet in betEntries)
        {
            string key = bet.Key.PadRight(4);
            // "Rs 100" has 6 characters and is padded to 8, so cells stay the same width as those
            // in FormatData.
            string amount = ("Rs " + bet.Value).PadRight(8);
            formattedList.Add($"{key} {amount}");
            totalAmount += bet.Value;
            totalBets++;
        }

        // Print bets in 2-column format
        for (int i = 0; i < formattedList.Count; i += 2)
        {
            if (i + 1 < formattedList.Count)
                sb.AppendLine($"{formattedList[i]}   {formattedList[i + 1]}");
            else
                sb.AppendLine(formattedList[i]);
        }

        sb.AppendLine("--------------------------------");
        sb.Append(BOLD_ON);
        sb.AppendLine($"Total Bets   : {totalBets}");
        sb.AppendLine($"Total Amount : Rs {totalAmount}");
        sb.Append(BOLD_OFF);
        sb.Append(ALIGN_CENTER);
        sb.AppendLine("********************************");
        sb.AppendLine("   Thank You! Good Luck!");
        sb.AppendLine("********************************");


        // 3 line extra spac for paper cut 
        sb.Append(FEED_PAPER);

        // The cut is sent after the line-break feed, so the last text has moved past the cutter
        // when the cut happens.
        sb.Append(CUT_PAPER);

        return sb.ToString();

    }




    // Quick test method
    public void TestPrint()
    {
        // The keys are plain numeric strings, so they line up in the same two-column layout as
        // real bets.
        var testData = new System.Collections.Generic.Dictionary<string, int>
        {
            {"12", 100},
            {"04", 50},
            {"23", 200},
            {"45", 150}
        };

        // Ticks change between calls, so repeated test prints carry different game IDs.
        string testGameId = "TEST-" + DateTime.Now.Ticks.ToString();
        DataPass(testData, testGameId);
    }
}
