/*
 * Reports whether code is running inside a XAML designer by querying one shared, unparented
 * DependencyObject, so the check needs no element instance.
 */
using System.ComponentModel;
using System.Windows;

namespace SOLVONEX.UI.Controls.Helper
{
    public static class DesignTimeHelper
    {
        /// <summary>
        /// This object is never placed in a tree, so it reads the property's default value.
        /// </summary>
        static readonly DependencyObject _CHECK_OBJECT = new DependencyObject();
              
        /// <summary>
        /// Is in design mode
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                return DesignerProperties.GetIsInDesignMode(_CHECK_OBJECT);
            }
        }

        /// <summary>
        /// Is in runtime mode
        /// </summary>
        public static bool IsInRuntimeMode
        {
            get
            {
                return !IsInDesignMode;
            }
        }
    }
}
