namespace Calvotro.ModuleConfigurator.Common.Styles
{
	/// <summary>
	/// The button that asked the wizard to move.
	/// </summary>
	public enum EMovePageIndexType
	{
		Next,
		Back,
		Finish,

		/// <summary>
		/// Back pressed on the last page after Finish.
		/// </summary>
		BackAfterFinish
	}
}
