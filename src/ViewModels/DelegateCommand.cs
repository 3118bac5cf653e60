/*
 * Wraps a delegate as a WPF command: Execute hands its parameter straight to the delegate,
 * CanExecute is always true, and CanExecuteChanged listeners are attached to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
