// Stand-in for DevExpress.Mvvm.DelegateCommand and the IsNull/IsNotNull extensions of
// DevExpress.Mvvm.Native (DevExpress is not served by the registry). DevExpress.Mvvm holds no
// BindableBase: a file importing it also takes BindableBase from Prism.Mvvm.
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action executeMethod) => _execute = executeMethod;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}

namespace DevExpress.Mvvm.Native
{
    public static class NullExtensions
    {
        public static bool IsNull<T>(this T value) => value == null;

        public static bool IsNotNull<T>(this T value) => value != null;
    }
}
