using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.Documents.Drawing;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Defines the settings used to detect the printing subsystem to use when printing the document.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum PrintingSystem
	{
		/// <summary>
		/// The printing subsystem is detected based on operating system and loaded libraries.
		/// </summary>
		Auto,
		/// <summary>
		/// The classic GDI printing is used.
		/// </summary>
		GDI,
		/// <summary>
		/// The GDI+ Direct2D printing is used.
		/// </summary>
		Direct2D
	}

	/// <summary>
	/// Generic interface for rendering functionality, which can render page data using a <see cref="System.Drawing.Graphics"/> object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IGraphicsRenderer
	{
		/// <summary>
		/// Renders page data to specified canvas.
		/// </summary>
		/// <param name = "graphics">Rendering canvas.</param>
		void Render(System.Drawing.Graphics graphics);
	}
}
