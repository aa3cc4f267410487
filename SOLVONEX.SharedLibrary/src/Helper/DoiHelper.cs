/*
 * Builds a text key for one employee's schedule month by wrapping each value in its own marker
 * characters: the company number in plus signs, the employee number in dashes, and the year and
 * two-digit month in exclamation marks. When showWorkzone is set, it also adds the workzone
 * company, cost unit and number, wrapped in dollar, section and ampersand signs.
 */
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.SharedLibrary.Helper;

public static class DoiHelper
{
    public static string SchedulingEmployeeDoi(
        int employeeCompanyNumber,
        int employeeNumber,
        short year,
        short month,
        int? workzoneCompanyNumber = null,
        int? workzoneCostUnit = null,
        string workzoneNumber = null,
        bool showWorkzone = false)
    {
        if (showWorkzone)
        {
            // Null workzone values interpolate as empty text, so their markers still appear, e.g.
            // "$$". Month 3 is written as 03.
            return $"+{employeeCompanyNumber}+-{employeeNumber}-!{year}-{month:d2}!${workzoneCompanyNumber}$§{workzoneCostUnit}§&{workzoneNumber}&";
        }
        else
        {
            return $"+{employeeCompanyNumber}+-{employeeNumber}-!{year}-{month:d2}!";
        }
    }
}
