using System;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// A command that runs the given action when its predicate allows.
    /// </summary>
    public class WinCommand : ICTTCommand
    {
        private readonly Action<object> _Execute;
        private readonly Func<object, bool> _CanExecute;

        public WinCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always run.
            return _CanExecute == null || _CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // The predicate is checked again here, so calling Execute while CanExecute is false
            // does nothing.
            if (CanExecute(parameter))
            {
                _Execute(parameter);
            }
        }

        /// <summary>
        /// CanExecuteChanged is raised only here, so callers must call this whenever the
        /// predicate's answer may change.
        /// </summary>
        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
