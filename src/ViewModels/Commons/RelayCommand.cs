/*
 * Adapts a parameterless Action and an optional Func<bool> to WPF's ICommand, and ignores the
 * command parameter. CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF
 * re-queries CanExecute on its own input events and the command never raises the event itself.
 */
using System;
using System.Windows.Input;

namespace RalmeDor.ViewModels.Commons
{
    /// <summary>
    /// ICommandの具象クラス
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Not null-checked; it is invoked as given in Execute.
        /// </summary>
        private readonly Action _methodToExecute;
        private readonly Func<bool> _canExecuteEvaluator;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="methodToExecute"></param>
        /// <param name="canExecuteEvaluator"></param>
        public RelayCommand(Action methodToExecute, Func<bool> canExecuteEvaluator)
        {
            _methodToExecute = methodToExecute;
            _canExecuteEvaluator = canExecuteEvaluator;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="methodToExecute"></param>
        public RelayCommand(Action methodToExecute)
            : this(methodToExecute, null)
        {
        }

        /// <summary>
        /// 実行可能状態が変更されたときに発生するイベント
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight to CommandManager, so requery timing is WPF's and not this
            // command's.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// 実行可能状態であるかを返すメソッド
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // The one-argument constructor passes null, which makes the command always executable.
            if (_canExecuteEvaluator == null)
            {
                return true;
            }

            return _canExecuteEvaluator();
        }

        /// <summary>
        /// 実行されるメソッド
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            // The parameter is ignored; the action takes no arguments.
            _methodToExecute();
        }
    }
}
