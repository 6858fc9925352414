using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace IAStorViewModel
{
    /// <summary>
    /// A command that runs a delegate. Whether it can run is asked again whenever the storage
    /// system changes, since that is what it depends on.
    /// </summary>
    public class MenuRelayCommand : ICommand
    {
        private static readonly List<WeakReference> sCommands = new List<WeakReference>();
        private readonly Action<object> mExecute;
        private readonly Func<object, bool> mCanExecute;

        public MenuRelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            mExecute = execute;
            mCanExecute = canExecute;
            lock (sCommands)
            {
                sCommands.RemoveAll(r => !r.IsAlive);
                sCommands.Add(new WeakReference(this));
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return mCanExecute == null || mCanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            mExecute(parameter);
        }

        /// <summary>Has every command's user ask again whether it can run.</summary>
        public static void RequeryAll()
        {
            List<WeakReference> commands;
            lock (sCommands)
            {
                commands = new List<WeakReference>(sCommands);
            }
            foreach (WeakReference reference in commands)
            {
                var command = reference.Target as MenuRelayCommand;
                if (command != null)
                {
                    command.CanExecuteChanged?.Invoke(command, EventArgs.Empty);
                }
            }
        }
    }
}
