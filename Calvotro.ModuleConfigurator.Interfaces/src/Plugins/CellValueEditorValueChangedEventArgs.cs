/*
 * Event data that holds one string value, set in the constructor and read-only afterwards.
 */
using System;

namespace Calvotro.ModuleConfigurator.Interfaces.Plugins
{
	public class CellValueEditorValueChangedEventArgs : EventArgs
	{
		public CellValueEditorValueChangedEventArgs(string stringValue)
		{	
			this.StringValue = stringValue;
		}

		public string StringValue { get; }
	}
}
