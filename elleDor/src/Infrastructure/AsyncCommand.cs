using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Infrastructure
{
    /// <summary>
    /// A command over an async method, with or without the command parameter. While it runs a
    /// second execution is ignored; a bound button's enabled state stays what the page sets.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private bool _isExecuting;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public AsyncCommand(Func<Task> execute) : this(o => execute())
        {
        }

        public AsyncCommand(Func<object, Task> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter = null)
        {
            if (_isExecuting)
                return;
            _isExecuting = true;
            try
            {
                await _execute(parameter);
            }
            finally
            {
                _isExecuting = false;
            }
        }
    }
}
