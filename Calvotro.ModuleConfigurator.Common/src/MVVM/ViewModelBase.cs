using System.ComponentModel;

namespace Calvotro.ModuleConfigurator.Common.MVVM
{
	/// <summary>
	/// Base of the view models that XAML binds to.
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		protected void RaisePropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
