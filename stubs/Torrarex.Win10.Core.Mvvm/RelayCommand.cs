// Stand-in (a replacement written for this build) for the maker's Core relay command (not to be had
// here).
using System;
using System.Windows.Input;

namespace Torrarex.Win10.Core.Mvvm.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
