using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Provides color scheme used by viewer's child forms.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete]
	public interface IColorScheme
	{
		/// <summary>
		/// Receives color scheme.
		/// </summary>
		/// <param name="color">Color to use.</param>
		void SetColor(Color color);
	}
}
