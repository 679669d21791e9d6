/*
 * ICommand for WPF bindings built from delegates: CanExecute ignores its parameter and defaults to
 * true, CanExecuteChanged is forwarded to CommandManager.RequerySuggested so WPF re-queries it on
 * input, and Execute runs the action while tracing the command name.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;


namespace Tallenex.InfiniSync.Core.Utils
{
    public class GenericCommand : ICommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action<object> _execute;
        public String Name { get; set; }

        public GenericCommand(Action<object> execute, String name)
            : this(execute, () => true, name)
        {
        }

        public GenericCommand(Action<object> execute, Func<bool> canExecute, String name)
        {
            _execute = execute;
            _canExecute = canExecute;
            Name = name;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            Trace.TraceInformation("Executing Command:{0}", Name);
            Trace.Indent();

            // Exceptions are logged to Trace and shown in a message box rather than rethrown, so a
            // failing command does not reach the caller; the finally block keeps the trace indent
            // balanced.
            try
            {
                _execute(parameter);
            }
            catch (Exception e)
            {
                Trace.TraceError(
                    "Type:{5} Message: {0} \r\nStackTrace: {1}\r\nSource: {2}\r\nData: {3}\r\nTargetSite:{4}", e.Message,
                    e.StackTrace, e.Source, e.Data, e.TargetSite, e.GetType());

                MessageBox.Show(e.ToString(), "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Trace.Unindent();
            }
           
        }
    }
}
