/*
 * Paints the area of a report item container on the design surface and answers hit tests for it.
 * Transparent containers borrow the fill of the nearest opaque ancestor or of the body's
 * background image. The grid is then drawn on top when enabled. The glyph owns the container
 * adapter and disposes it, and it gathers snap glyphs from the child items.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal partial class ContainerGlyph : Glyph, IDisposable
	{
		/// <summary>
		/// Both designer and adapter are required because painting, disposal and snap lookup
		/// dereference them without null checks.
		/// </summary>
		public ContainerGlyph(Behavior behavior, ReportItemDesigner designer, ReportItemContainerAdapter adapter)
			: base(behavior)
		{
			if (adapter == null)
			{
				throw new ArgumentNullException("adapter");
			}
			if (designer == null)
			{
				throw new ArgumentNullException("designer");
			}
			_designer = designer;
			_adapter = adapter;
		}

		internal override bool CanBeTransparent
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Outside the bounds it returns null, which leaves the point for other glyphs; inside it
		/// shows the owning behavior's cursor.
		/// </summary>
		public override Cursor GetHitTest(Point point)
		{
			if (!Bounds.Contains(point))
			{
				return null;
			}
			return Behavior.Cursor;
		}

		public override void Paint(PaintEventArgs e)
		{
			// When only the selection needs painting, the fill and grid are skipped.
			if (PaintSelectionOnly(e))
			{
				return;
			}
			// A transparent container shows whatever lies beneath it. The body's background image
			// is copied through these bounds when the parent is also transparent; otherwise the
			// nearest opaque ancestor's brush is used.
			if (_designer.IsTransparent)
			{
				if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
				{
					DesignerHelper.FillBackgroundThroughRectangle(e.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, _designer.BodyDesigner.ControlGlyph.Bounds, Bounds);
				}
				else
				{
					e.Graphics.FillRectangle(GetParentBrush(), Bounds);
				}
			}
			else
			{
				e.Graphics.FillRectangle(BackgroundBrush, Bounds);
			}
			if (_designer.ReportDesigner.DrawGrid)
			{
				// The grid is drawn with origin (0,0) after translating to the glyph's corner.
				// Restoring the saved state in finally keeps later painting from inheriting that
				// offset.
				GraphicsState graphicsState = e.Graphics.Save();
				try
				{
					e.Graphics.TranslateTransform(Bounds.Left, (float)Bounds.Top);
					DesignerHelper.DrawGrid(e.Graphics, new Rectangle(0, 0, Bounds.Width, Bounds.Height), _designer.ReportDesigner, DesignerHelper.GetBackgroundColor(_designer), _designer.ConversionService, DesignerHelper.NeedsMajorLines(_designer.Component));
				}
				finally
				{
					e.Graphics.Restore(graphicsState);
				}
			}
		}

		/// <summary>
		/// Walks up from this designer and stops at the first section or non-transparent ancestor,
		/// using its brush. A section ends the walk even when transparent, and any missing brush
		/// falls back to the window colour.
		/// </summary>
		internal Brush GetParentBrush()
		{
			for (ReportComponentDesigner reportComponentDesigner = _designer; reportComponentDesigner != null; reportComponentDesigner = reportComponentDesigner.Parent)
			{
				if (reportComponentDesigner is SectionDesigner)
				{
					return reportComponentDesigner.BackgroundBrush ?? SystemBrushes.Window;
				}
				if (!reportComponentDesigner.IsTransparent)
				{
					return reportComponentDesigner.BackgroundBrush ?? SystemBrushes.Window;
				}
			}
			return SystemBrushes.Window;
		}

		public override Control ComponentDesigner
		{
			get
			{
				return _designer;
			}
		}

		protected internal virtual ReportItemContainerAdapter Container
		{
			get
			{
				return _adapter;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The flag makes repeated calls dispose the adapter only once.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_isDisposed)
			{
				return;
			}
			_adapter.Dispose();
			_isDisposed = true;
		}

		internal override System.Collections.Generic.IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// Without a site and designer host the child glyphs can't be resolved, so no snap
			// glyphs are returned at all.
			System.IServiceProvider site = (base.Component != null) ? base.Component.Site : null;
			if (site == null)
			{
				return System.Linq.Enumerable.Empty<Glyph>();
			}
			System.ComponentModel.Design.IDesignerHost designerHost = site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			if (designerHost == null)
			{
				return System.Linq.Enumerable.Empty<Glyph>();
			}
			// Child item glyphs contribute their own snap glyphs recursively, and the base set
			// follows them.
			return System.Linq.Enumerable.Concat<Glyph>(System.Linq.Enumerable.SelectMany<Glyph, Glyph>(DesignerHelper.GetItemGlyphs(designerHost, _adapter.ReportItems), (Glyph g) => g.GetAllSnapGlyphs()), base.GetAllSnapGlyphs());
		}
	}
}
