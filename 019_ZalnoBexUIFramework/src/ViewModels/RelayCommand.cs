/*
 * Wraps an action as a WPF command, optionally gated by a predicate on the same parameter.
 */
using System;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected here, so Execute never calls a null delegate.
            if (execute == null) throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate, the command can always run.
            return canExecute == null || canExecute(parameter);
        }

        /// <summary>
        /// Handlers are accepted and then discarded, so bound controls are never told to query
        /// CanExecute again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
