/*
 * Holds one object's printable figures: its identity, the work zones that become table rows, and
 * the week and month hour totals that PdfRenderer prints on the object's last row.
 */
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model
{
    public class ObjectOverviewDetail
    {
        public ObjectOverviewDetail()
        {
            // Starts as an empty list so the renderer's ordering never meets null when no zones
            // are added.
            ObjectWorkZones = new List<ObjectWorkZone>();
        }

        public int ObjectID { get; set; }
        public string Name { get; set; } = null!;
        public int CostUnit { get; set; }
        public List<ObjectWorkZone> ObjectWorkZones { get; set; }
        public string Month { get; set; } = null!;
        public double TotalWeekWorkTime { get; set; }
        public double TotalMonthWorkTime { get; set; }
        public string Year { get; set; } = null!;
    }
}
