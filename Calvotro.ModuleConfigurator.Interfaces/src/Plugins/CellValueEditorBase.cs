using System;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// Editor of one table cell. The host creates the editor whose Name matches the data type's
	/// GuiCell, sets Parameter, calls UpdateValue with the cell's text and listens to ValueChanged.
	/// </summary>
	public abstract class CellValueEditorBase : ViewModelBase, IPlugin
	{
		#region Private fields

		private ContentControl contentControl;

		#endregion

		#region Properties

		public abstract string Name { get; }

		/// <summary>
		/// The parameter shown in the cell; set by the host before UpdateValue.
		/// </summary>
		public IParameter Parameter { get; set; }

		/// <summary>
		/// The cell's text in a report; by default the parameter's formatted value.
		/// </summary>
		public virtual string ReportValue => this.Parameter?.ToString();

		/// <summary>
		/// Created once and cached, so every read returns the same control.
		/// </summary>
		public virtual Visual View
		{
			get
			{
				if (this.contentControl == null)
				{
					this.contentControl = new ContentControl
					{
						Focusable = true,
						Content = this
					};
					this.contentControl.Resources.MergedDictionaries.Add(this.GetResourceDictionary());
				}
				return this.contentControl;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised with the new value as text when the user changes it in the editor.
		/// </summary>
		public event EventHandler<CellValueEditorValueChangedEventArgs> ValueChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Shows the cell's value, given as text.
		/// </summary>
		public abstract void UpdateValue(string stringValue);

		protected void OnValueChanged(string stringValue)
		{
			this.ValueChanged?.Invoke(this, new CellValueEditorValueChangedEventArgs(stringValue));
		}

		protected virtual ResourceDictionary GetResourceDictionary()
		{
			return null;
		}

		#endregion
	}
}
