/*
 * Holds a zone schedule ID and a zone number copied from the two entities. References to the
 * entities themselves are not kept. Number "7" gives the display text "R 7".
 */
using Prism.Mvvm;
using Prism.Commands;
using Prism.Events;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    public class SubstituteZoneItem
    {
        public SubstituteZoneItem(S_ZoneSchedules zoneSchedule, C_WorkZones workzone)
        {
           S_ZoneScheduleID = zoneSchedule.S_ZoneScheduleID;
           ZoneNumber = workzone.Number;
           ZoneDisplay = "R " + workzone.Number;
        }

        public int S_ZoneScheduleID { get; }

        public string ZoneDisplay { get; set; }

        public string ZoneNumber { get; set; }
    }
}
