using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Represents a control that allows user to select certain color.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	[Obsolete]
	public interface IColorScheme
	{
		/// <summary>
		/// Selects a certain color in a control.
		/// </summary>
		/// <param name="color">The selected color.</param>
		void SetColor(Color color);
	}
}
