using System.Windows;
using System.Windows.Media;

namespace SOLVONEX.UI.Controls.Helper
{
    /// <summary>
    /// A static helper class used to help with traversing the
    /// Visual Tree and Logical Tree.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// Finds an ancestor object of the provided type/interface.
        /// </summary>
        /// <typeparam name="TResult">The type/interface to be found.</typeparam>
        /// <param name="root">The item to be checked.</param>
        /// <returns>The ancestor object of the provided type.</returns>
        public static TResult FindAncestor<TResult>(object root)
        {
            // Input that is not a DependencyObject, including the null reached above the root,
            // ends the search with default(TResult).
            if (root is not DependencyObject ancestor)
                return default(TResult);
            // The start object is tested first, so an object of the requested type returns itself.
            if (root is TResult)
                return (TResult)root;

            object parent = null;
            // Tries Parent first, then the visual parent, then the logical parent.
            if (ancestor is FrameworkElement element)
            {
                parent = element.Parent;
            }
            if (parent == null)
            {
                parent = VisualTreeHelper.GetParent(ancestor);
            }
            if (parent == null)
            {
                parent = LogicalTreeHelper.GetParent(ancestor);
            }
            // Recursion depth equals the number of ancestors walked.
            return FindAncestor<TResult>(parent);
        }
    }
}
