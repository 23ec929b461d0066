using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
	/// <summary>
	/// Used by graphical renderer for rendering on OM.Canvas abstraction.
	/// </summary>
	public interface IReportDrawingCanvas : IDrawingCanvas
	{
		/// <summary>
		/// Draws string with content that is not ready to be calculated yet (f.e. page number).
		/// </summary>
		/// <param name="font">The font.</param>
		/// <param name="brush">The brush.</param>
		/// <param name="layoutRectangle">TextBox placeholder.</param>
		/// <param name="format">Drawing string format.</param>
		/// <param name="textBox">TextBox to draw.</param>
		[Obsolete]
		void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox);

		/// <summary>
		/// Draws the string.
		/// </summary>
		/// <param name="value">String to draw.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="layoutRectangle">TextBox placeholder.</param>
		/// <param name="format">String format.</param>
		/// <param name="textBox">TextBox to draw.</param>
		[Obsolete]
		void DrawDelayedString(string value, FontInfo font, BrushEx brush, RectangleF layoutRectangle, StringFormatEx format, ITextItem textBox);

		/// <summary>
		/// Gets value indicating is REportDrawingCanvas3 HtmlTextBox support is implemented in this interface implementation.
		/// </summary>
		[Obsolete]
		bool IsDrawStringWithDelayedContentSupported { get; }

		/// <summary>
		/// Called after the complete page is laid out and rendered.
		/// </summary>
		/// <param name="layoutArea">The layout area.</param>
		void PostRender(ILayoutArea layoutArea);

		/// <summary>
		/// Called before the complete page will be rendered. Should return true if the renderer canvas
		/// itself can handle the rendering of hyperlinks or false 
		/// if custom rendering needs to also insert the hyperlinks (selectable text, bookmarks, etc).
		/// </summary>
		/// <param name="layoutArea">The layout area.</param>
		/// <returns>Flag that indicates if hyperlinks are processed.</returns>
		bool PreRender(ILayoutArea layoutArea);

		/// <summary>
		/// Draws embedded action.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="area">Area.</param>
		/// <param name="pageNumber">Page number action appears on.</param>
		void RenderAction(IAction action, RectangleF area, int pageNumber);
	}
}
