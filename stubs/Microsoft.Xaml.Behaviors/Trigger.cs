// Stand-in for Microsoft.Xaml.Behaviors.TriggerBase / TriggerAction and
// Microsoft.Xaml.Behaviors.Core.DataTrigger (the library is not served by the registry): a trigger
// attached to an element runs its actions; a DataTrigger does so when its Binding equals its Value.
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable, IAttachable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        public AttachableCollection<TriggerAction> Actions { get; } = new();

        void IAttachable.Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            Actions.Attach(associatedObject);
            OnAttached();
        }

        void IAttachable.Detach()
        {
            Actions.Attach(null);
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.Invoke(parameter);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class TriggerAction : Freezable, IAttachable
    {
        /// <summary>
        /// Attaching an action does nothing in this stub, while the library's TriggerAction keeps
        /// the object it is attached to.
        /// </summary>
        void IAttachable.Attach(DependencyObject associatedObject) { }

        void IAttachable.Detach() { }

        protected internal abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }
}

namespace Microsoft.Xaml.Behaviors.Core
{
    public class DataTrigger : TriggerBase
    {
        public static readonly DependencyProperty BindingProperty = DependencyProperty.Register(
            "Binding", typeof(object), typeof(DataTrigger), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(DataTrigger), new PropertyMetadata(null, OnChanged));

        public object Binding
        {
            get => GetValue(BindingProperty);
            set => SetValue(BindingProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((DataTrigger)d).EvaluateBindingChange(e);

        // A Value written in XAML comes as text; it is converted to the bound value's type first.
        protected virtual void EvaluateBindingChange(object args)
        {
            var value = Value is string text && Binding != null && Binding is not string
                ? TypeDescriptor.GetConverter(Binding).ConvertFromInvariantString(text)
                : Value;
            if (Equals(Binding, value)) InvokeActions(args);
        }
    }
}
