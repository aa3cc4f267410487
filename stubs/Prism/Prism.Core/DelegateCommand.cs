// Stand-in for Prism.Commands.DelegateCommand / DelegateCommand<T> (Prism is not served by the
// registry): commands with an optional can-execute check, re-queried through RaiseCanExecuteChanged.
using System.Windows.Input;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    // Handlers (WPF buttons, key bindings) are told on the thread the command was made on.
    private readonly SynchronizationContext _context = SynchronizationContext.Current;
    private readonly Thread _thread = Thread.CurrentThread;

    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged()
    {
        if (_context != null && _thread != Thread.CurrentThread)
            _context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
        else
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

    void ICommand.Execute(object parameter) => Execute(parameter);

    protected abstract bool CanExecute(object parameter);

    protected abstract void Execute(object parameter);
}

public class DelegateCommand : DelegateCommandBase
{
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;

    public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

    /// <summary>
    /// This stub takes null delegates without a check, unlike Prism, which throws
    /// ArgumentNullException.
    /// </summary>
    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
    {
        _execute = executeMethod;
        _canExecute = canExecuteMethod;
    }

    public void Execute() => _execute();

    protected override bool CanExecute(object parameter) => _canExecute();

    protected override void Execute(object parameter) => _execute();
}

public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> _execute;
    private readonly Func<T, bool> _canExecute;

    public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true) { }

    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        _execute = executeMethod;
        _canExecute = canExecuteMethod;
    }

    protected override bool CanExecute(object parameter) => _canExecute((T)parameter);

    protected override void Execute(object parameter) => _execute((T)parameter);
}
