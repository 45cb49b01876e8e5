/*
 * Fills three dropdowns at Start with days 1 to 31, month abbreviations and years 1950 to 2050,
 * and joins the chosen entries into one display string.
 */
using UnityEngine;
using TMPro;

public class DatePicker : MonoBehaviour
{
    public TMP_Dropdown dayDropdown;
    public TMP_Dropdown monthDropdown;
    public TMP_Dropdown yearDropdown;

    /// <summary>
    /// Options are appended after any already set on the dropdowns.
    /// </summary>
    void Start()
    {
        // Populate days (1-31)
        for (int i = 1; i <= 31; i++)
            dayDropdown.options.Add(new TMP_Dropdown.OptionData(i.ToString()));

        // Populate months
        string[] months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        foreach (string month in months)
            monthDropdown.options.Add(new TMP_Dropdown.OptionData(month));

        // Populate years (1950-2050)
        for (int i = 1950; i <= 2050; i++)
            yearDropdown.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
    }

    /// <summary>
    /// Joins the selected option texts with spaces, so day 5, Mar and 1990 give "5 Mar 1990".
    /// </summary>
    public string GetSelectedDate()
    {
        string day = dayDropdown.options[dayDropdown.value].text;
        string month = monthDropdown.options[monthDropdown.value].text;
        string year = yearDropdown.options[yearDropdown.value].text;

        return day + " " + month+" "+ year;

    }

}
