namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Represents that the control has no side effects.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [Obsolete]
	public interface IColorScheme
	{
		/// <summary>
		/// Sets the color for the control.
		/// </summary>
		/// <param name="color">Color to set.</param>
		void SetColor(Color color);
	}
}
