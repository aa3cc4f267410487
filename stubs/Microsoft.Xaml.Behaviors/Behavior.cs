// Stand-in for Microsoft.Xaml.Behaviors.Behavior / Behavior<T> (the library is not served by the
// registry): an attachable object that is told when it is attached to and detached from its
// element. It is a Freezable, so that bindings on its properties find the element's DataContext.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

internal interface IAttachable
{
    void Attach(DependencyObject associatedObject);

    void Detach();
}

public abstract class Behavior : Freezable, IAttachable
{
    protected DependencyObject AssociatedObject { get; private set; }

    void IAttachable.Attach(DependencyObject associatedObject)
    {
        AssociatedObject = associatedObject;
        OnAttached();
    }

    void IAttachable.Detach()
    {
        OnDetaching();
        AssociatedObject = null;
    }

    protected virtual void OnAttached() { }

    protected virtual void OnDetaching() { }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
}

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    protected new T AssociatedObject => (T)base.AssociatedObject;
}
