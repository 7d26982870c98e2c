// Stand-in for the UI toolkit's commands: Execute raises OnExecution with the parameter.
using System;
using System.Windows.Input;

namespace uneX.Hurricane.Xaml
{
    public class UiCommandEventArgs<T> : EventArgs
    {
        public T Parameter { get; set; }
    }

    public class GenericUiCommand<T> : ICommand
    {
        public event EventHandler<UiCommandEventArgs<T>> OnExecution;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OnExecution?.Invoke(this, new UiCommandEventArgs<T> { Parameter = (T)parameter });
        }
    }

    public class UiCommand : GenericUiCommand<object>
    {
    }
}
