/*
 * Wraps a GDI+ Graphics and a fixed PointF offset as an IRenderContext; both values are set once
 * in the constructor and are only read afterwards.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class GraphicsRenderContext2 : IRenderContext
	{
		private readonly Graphics _graphics;

		private readonly PointF _offset;

		/// <summary>
		/// Neither argument is checked, so a null graphics is stored and returned unchanged by the
		/// Graphics property.
		/// </summary>
		public GraphicsRenderContext2(Graphics graphics, PointF offset)
		{
			_graphics = graphics;
			_offset = offset;
		}

		public Graphics Graphics
		{
			get
			{
				return _graphics;
			}
		}

		public PointF Offset
		{
			get
			{
				return _offset;
			}
		}
	}
}
