/*
 * Lets XAML add resources to an element through a behavior. The ContentProperty attribute makes
 * the behavior's child elements fill its Resources list. On attach, each DelayedResource is copied
 * into the element's own ResourceDictionary under its key.
 */
using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace SOLVONEX.UI.Controls
{
    [ContentProperty("Resources")]
    public class FrameworkElementStyleResource : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Each behavior is given its own list in its constructor, so no list is shared between
        /// instances.
        /// </summary>
        public static readonly DependencyProperty ResourcesProperty =  DependencyProperty.Register("Resources", typeof(Resources), typeof(FrameworkElementStyleResource), new PropertyMetadata(null));

        public FrameworkElementStyleResource()
        {
            SetValue(ResourcesProperty, new Resources());
        }

        public Resources Resources
        {
            get
            {
                return (Resources)GetValue(ResourcesProperty);
            }
            set
            {
                SetValue(ResourcesProperty, value);
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();

            if (Resources != null)
            {
                foreach (DelayedResource res in Resources)
                {
                    // An existing key is removed first, so the entry replaces it; when the list
                    // repeats a key, the last entry wins.
                    if (AssociatedObject.Resources.Contains(res.Key))
                        AssociatedObject.Resources.Remove(res.Key);

                    AssociatedObject.Resources.Add(res.Key, res.Value);
                }
            }
        }
    }

    /// <summary>
    /// ContentProperty lets the resource's content element be written directly as its Value.
    /// </summary>
    [ContentProperty("Value")]
    public class DelayedResource
    {
        public object Key { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// A named, non-generic list type, so XAML can create it and fill it with DelayedResource
    /// entries.
    /// </summary>
    public class Resources : List<DelayedResource>
    {
    }
}
