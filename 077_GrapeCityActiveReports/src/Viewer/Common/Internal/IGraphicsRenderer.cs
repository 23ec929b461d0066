using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents a report renderer that supports rendering of its output into <b>System.Drawing.Graphics</b>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IGraphicsRenderer
	{
		/// <summary>
		/// Renders a report into <b>System.Drawing.Graphics</b>.
		/// </summary>
		/// <param name="graphics">The graphics object onto which the report is rendered.</param>
		void Render(Graphics graphics);
	}
}
