/*
 * Groups a set of work zones into one navigable page. DisplayName returns ToString, which gives
 * either the only zone's number or a "first - last" range. SubstituteItem finds a row's page by
 * testing InnerPages for its zone.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SOLVONEX.UI.Controls.Helper;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    public class WorkZonePage : BindableBase
    {
        #region Constructors

        public WorkZonePage()
        {
            InnerPages = new HashSet<C_WorkZones>();
        }

        #endregion

        public string DisplayName
        {
            get { return ToString(); }
        }

        public HashSet<C_WorkZones> InnerPages { get; set; }

        public override string ToString()
        {
            // A page with no zones takes the range branch, where First() throws. Pages therefore
            // need at least one zone before they are displayed.
            if (InnerPages.Count == 1)
            {
                return InnerPages.First().Number;
            }
            else
            {
                // Assumes the set is ordered!
                return String.Format("{0} - {1}", InnerPages.First().Number, InnerPages.Last().Number);
            }
        }
    }
}
