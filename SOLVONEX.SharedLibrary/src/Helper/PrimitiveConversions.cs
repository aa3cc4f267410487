namespace SOLVONEX.SharedLibrary.Helper;

/// <summary>
/// Class provides conversion methods from string to double/int/TimeSpan and vice versa
/// </summary>
public static class PrimitiveConversions
{
    /// <summary>
    /// Tries to convert a string of an unknown format to a time span
    /// </summary>
    public static TimeSpan? Get24HTimeSpanFromString(string input)
    {
        if (string.IsNullOrWhiteSpace(input)) return null;

        TimeSpan? result = null;
        // Dots, dashes and commas all act as separators, so "7.30", "7-30" and "7,30" all become
        // "7:30".
        input = input.Replace('.', ':').Replace('-', ':').Replace(',', ':').Trim();

        if (input != string.Empty)
        {
            // Separated input goes to TimeSpan.TryParse; if that parse fails, the length rules
            // below are tried instead.
            if (input.Contains(":") && TimeSpan.TryParse(input, out var parsedTimeSpan))
            {
                result = parsedTimeSpan;
            }
            else
            {
                // One or two characters mean whole hours, 0 to 24. For example "8" gives 08:00 and
                // "24" gives one day.
                if (input.Length <= 2)
                {
                    if (int.TryParse(input, out var hours))
                    {
                        if (hours >= 0 && hours <= 24)
                        {
                            result = new TimeSpan(hours, 0, 0);
                        }
                    }
                }

                else if (input.Length <= 4)
                {
                    // Three or four digits are read as hhmm after left-padding. For example "730"
                    // becomes "0730", which is 07:30.
                    if (input.All(char.IsNumber))
                    {
                        var paddedInput = input.PadLeft(4, '0');
                        var hours = int.Parse(paddedInput[..2]);
                        var minutes = int.Parse(paddedInput.Substring(2, 2));
                        // Hours are not range-checked below 0 here because only digits reach this
                        // point. 24 is still allowed, so "2430" gives 1 day 0:30.
                        if (hours <= 24 && minutes <= 59)
                        {
                            result = new TimeSpan(hours, minutes, 0);
                        }
                    }
                }
            }
        }
        // Null whenever no rule matched, for example for five or more characters without a
        // separator.
        return result;
    }

    /// <summary>
    /// Tries to convert a string to a double value
    /// </summary>
    /// <param name="input">The string to convert</param>
    /// <returns>the double value if conversion was successful, null otherwise</returns>
    public static double? GetDoubleFromString(string input)
    {
        double output;
        // Parsed with the current UI culture, so under German settings "1,5" reads as 1.5.
        if (!string.IsNullOrWhiteSpace(input) && double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentUICulture, out output))
        {
            return output;
        }
        else return null;
    }

    /// <summary>
    /// Tries to convert a string to a float value
    /// </summary>
    /// <param name="input">The string to convert</param>
    /// <returns>the float value if conversion was successful, null otherwise</returns>
    public static float? GetFloatFromString(string input)
    {
        float output;
        if (!string.IsNullOrWhiteSpace(input) && float.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentUICulture, out output))
        {
            return output;
        }
        else return null;
    }

    /// <summary>
    /// Tries to convert a string to an int value
    /// </summary>
    /// <param name="input">The string to convert</param>
    /// <returns>the int value if conversion was successful, null otherwise</returns>
    public static int? GetIntFromString(string input)
    {
        int output;
        // Parsed with the current culture and the default integer style, which allows leading and
        // trailing white space and a sign.
        if (!string.IsNullOrWhiteSpace(input) && int.TryParse(input, out output))
        {
            return output;
        }
        else return null;
    }

    /// <summary>
    /// Tries to convert a 24H TimeSpan to a string
    /// </summary>
    /// <param name="input">The TimeSpan variable to convert</param>
    /// <param name="format">The format which should be used to convert the timespan</param>
    /// <returns>the string representing the given timespan, null otherwise</returns>
    public static string? GetStringFrom24HTimeSpan(TimeSpan? input, string format = "HH:mm")
    {
        if (input.HasValue)
        {
            // Added to DateTime.MinValue so that date format strings such as "HH:mm" can be used.
            // A span of 24 hours or more rolls into the next day and prints as 00:xx.
            DateTime t = new();
            t = t.Add(input.Value);
            return t.ToString(format);
        }
        return null;
    }

    /// <summary>
    /// Tries to convert a given double value to a string
    /// </summary>
    /// <param name="input">the double value to convert</param>
    /// <returns>the string if conversion was successful, otherwise null</returns>
    public static string GetStringFromDouble(double? input)
    {
        // Formatted with the UI culture, which keeps it symmetric with GetDoubleFromString.
        if (input == null) return null;
        else return input.Value.ToString(System.Globalization.CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Tries to convert a given float value to a string
    /// </summary>
    /// <param name="input">the float value to convert</param>
    /// <returns>the string if conversion was successful, otherwise null</returns>
    public static string GetStringFromFloat(float? input)
    {
        if (input == null) return null;
        else return input.Value.ToString(System.Globalization.CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Tries to convert a given int value to a string
    /// </summary>
    /// <param name="input">the int value to convert</param>
    /// <returns>the string if conversion was successful, otherwise null</returns>
    public static string GetStringFromInt(int? input)
    {
        if (input == null) return null;
        else return input.Value.ToString(System.Globalization.CultureInfo.CurrentUICulture);
    }
}
