/*
 * Plain data holder for four integer identifiers, all freely settable with no checks.
 */
namespace SOLVONEX.SharedLibrary.Services;

public class EmployeeSchedulingZone
{
    public int MonthScheduleID { get; set; }
    public int ZoneScheduleID { get; set; }
    public int ObjectID { get; set; }
    public int WorkZoneID { get; set; }

}
