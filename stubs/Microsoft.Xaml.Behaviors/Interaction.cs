// Stand-in for Microsoft.Xaml.Behaviors.Interaction (the library is not served by the registry):
// the Behaviors and Triggers collections of an element, made on first access; what is added to them
// is attached to the element, what is removed is detached.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

public static class Interaction
{
    // Registered under other names, so that XAML reaches the collections through the Get methods.
    private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
        "ShadowBehaviors", typeof(AttachableCollection<Behavior>), typeof(Interaction));

    private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
        "ShadowTriggers", typeof(AttachableCollection<TriggerBase>), typeof(Interaction));

    public static AttachableCollection<Behavior> GetBehaviors(DependencyObject obj) => Get<Behavior>(obj, BehaviorsProperty);

    public static AttachableCollection<TriggerBase> GetTriggers(DependencyObject obj) => Get<TriggerBase>(obj, TriggersProperty);

    private static AttachableCollection<T> Get<T>(DependencyObject obj, DependencyProperty property) where T : DependencyObject
    {
        if (obj.GetValue(property) is not AttachableCollection<T> items)
        {
            items = new AttachableCollection<T>();
            obj.SetValue(property, items);
            items.Attach(obj);
        }
        return items;
    }
}

public class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject
{
    private DependencyObject _associatedObject;

    public AttachableCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;

    // Attaches the items to the element, or detaches them when it is null.
    internal void Attach(DependencyObject associatedObject)
    {
        foreach (IAttachable item in this)
        {
            if (_associatedObject != null) item.Detach();
            if (associatedObject != null) item.Attach(associatedObject);
        }
        _associatedObject = associatedObject;
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_associatedObject == null) return;
        foreach (IAttachable item in e.OldItems ?? Array.Empty<object>()) item.Detach();
        foreach (IAttachable item in e.NewItems ?? Array.Empty<object>()) item.Attach(_associatedObject);
    }

    protected override Freezable CreateInstanceCore() => new AttachableCollection<T>();
}
