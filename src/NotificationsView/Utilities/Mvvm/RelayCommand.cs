using System;
using System.Windows.Input;

namespace NotificationsView.Utilities.Mvvm
{
    /// <summary>
    /// A command that relays its work to delegates
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Creates the command
        /// </summary>
        /// <param name="execute">what the command does</param>
        /// <param name="canExecute">whether the command can run; it always can when null</param>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        /// <summary>
        /// Raised by <see cref="RaiseCanExecuteChanged"/>
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Tells whether the command can run
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// Runs the command when it can run
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        /// <summary>
        /// Tells the view that <see cref="CanExecute"/> may answer otherwise now
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A command that relays its work and its parameter to a delegate; it can always run
    /// </summary>
    /// <typeparam name="T">the type of the command's parameter</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        /// <summary>
        /// Creates the command
        /// </summary>
        /// <param name="execute">what the command does with its parameter</param>
        public RelayCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException("execute");
        }

        /// <summary>
        /// Never raised: the command can always run
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Tells that the command can run
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the command with the parameter
        /// </summary>
        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
