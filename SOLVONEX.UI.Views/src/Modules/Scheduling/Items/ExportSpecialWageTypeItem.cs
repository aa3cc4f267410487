/*
 * Wraps one export special wage type entity for selection lists. DisplayName, ToolTip and Id are
 * read from the wrapped entity on every access, so they follow the current entity. Replacing
 * ExportSpecialWageType raises no change notification, so bound views keep showing the old values
 * until they read again.
 */
using System;
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Items
{
    /// <inheritdoc/>
    public class ExportSpecialWageTypeItem : BindableBase
    {
        /// <inheritdoc/>
        public ExportSpecialWageTypeItem(TY_S_ExportSpecialWageTypes exportSpecialWageType)
        {
            ExportSpecialWageType = exportSpecialWageType;
        }

        public TY_S_ExportSpecialWageTypes ExportSpecialWageType { get; set; }

        #region Properties

        public string DisplayName
        {
            get
            {
                return ExportSpecialWageType.SpecialWageType;
            }
        }

        public string ToolTip
        {
            get
            {
                return ExportSpecialWageType.Description;
            }
        }

        public Int16 Id
        {
            get
            {
                return ExportSpecialWageType.TY_S_ExportSpecialWageTypeID;
            }
        }

        #endregion
    }
}
