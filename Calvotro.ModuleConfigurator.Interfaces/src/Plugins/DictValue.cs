/*
 * Wraps one value of type T so that every assignment raises PropertyChanged for Value and then
 * runs the optional callback given at construction.
 */
using Calvotro.ModuleConfigurator.Common.MVVM;

namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
	using System;

	#region DictValue

	public class DictValue<T> : ViewModelBase
	{
		private T value;

		private readonly Action valueChanged;

		public DictValue()
		{
		}

		public DictValue(Action valueChanged)
		{
			this.valueChanged = valueChanged;
		}

		public T Value
		{
			get
			{
				return this.value;
			}

			set
			{
				this.value = value;
				this.RaisePropertyChanged(nameof(this.Value));
				// Runs on every assignment, even when the value is unchanged.
				this.valueChanged?.Invoke();
			}
		}
	}

	#endregion
}
