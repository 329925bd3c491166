using System;

namespace Calvotro.ModuleConfigurator.Common.Styles
{
	/// <summary>
	/// A move the wizard is about to make; a handler sets Canceled to stay on the page.
	/// </summary>
	public class SelectedPageChangedEventArgs : EventArgs
	{
		public SelectedPageChangedEventArgs(Wizard wizard, int oldIndex, EMovePageIndexType movePageIndexType)
		{
			Wizard = wizard;
			OldIndex = oldIndex;
			MovePageIndexType = movePageIndexType;
		}

		public Wizard Wizard { get; }

		/// <summary>
		/// Index of the page being left.
		/// </summary>
		public int OldIndex { get; }

		public EMovePageIndexType MovePageIndexType { get; }

		public bool Canceled { get; set; }
	}
}
