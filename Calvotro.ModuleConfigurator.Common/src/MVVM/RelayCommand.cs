/*
 * Wraps delegates as WPF commands so view models can expose actions to bindings; both classes
 * forward CanExecuteChanged handlers to CommandManager.RequerySuggested, so WPF re-queries
 * CanExecute by itself.
 */
using System;
using System.Windows.Input;

namespace Calvotro.ModuleConfigurator.Common.MVVM
{
	/// <summary>
	/// Command that hands its work on to the given delegates.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action execute;

		private readonly Func<bool> canExecute;

		public RelayCommand(Action execute) : this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			// A null action is rejected here, so Execute needs no null check.
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
			this.canExecute = canExecute;
		}

		#region ICommand Members

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			// With no predicate the command is always enabled.
			return this.canExecute == null || this.canExecute();
		}

		public void Execute(object parameter)
		{
			this.execute();
		}

		#endregion
	}

	/// <summary>
	/// Command whose delegate takes the command parameter.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> execute;

		public RelayCommand(Action<T> execute)
		{
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
		}

		#region ICommand Members

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			// No predicate can be given, so this command is always enabled.
			return true;
		}

		public void Execute(object parameter)
		{
			// The parameter is cast straight to T: a value of another type throws
			// InvalidCastException, and null with a value-type T throws NullReferenceException.
			this.execute((T)parameter);
		}

		#endregion
	}
}
