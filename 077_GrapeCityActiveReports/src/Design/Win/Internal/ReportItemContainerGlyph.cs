/*
 * Paints and hit-tests the design surface of a report item container. It fills its bounds with its
 * own background or, when transparent, with an ancestor's brush or the body's background image,
 * then may draw the grid. It owns the adapter, disposing it once, and gathers snap glyphs from the
 * adapter's report items.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ReportItemContainerGlyph : Glyph, IDisposable
	{
		public ReportItemContainerGlyph(Behavior behavior, ReportItemDesigner designer, ReportItemContainerAdapter adapter)
			: base(behavior)
		{
			// Paint, GetParentBrush and Dispose use these fields without null checks, so null is
			// rejected here.
			if (adapter == null)
				throw new ArgumentNullException(nameof(adapter));

			if (designer == null)
				throw new ArgumentNullException(nameof(designer));

			_designer = designer;
			_adapter = adapter;
		}

		internal override bool CanBeTransparent
		{
			get { return true; }
		}

		public override Cursor GetHitTest(Point point)
		{
			// Any point inside Bounds gets the behavior's cursor; outside, null means no cursor.
			if (!Bounds.Contains(point))
				return null;

			return Behavior.Cursor;
		}

		public override void Paint(PaintEventArgs paintEvent)
		{
			// A selection-only pass skips both the background and the grid.
			if (PaintSelectionOnly(paintEvent))
				return;

			if (_designer.IsTransparent)
			{
				// The body's background image shows through this item only when the designer is
				// transparent toward its parent; otherwise the nearest opaque ancestor's brush is
				// used.
				if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
					DesignerHelpers.FillBackgroundThroughRectangle(paintEvent.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, _designer.BodyDesigner.ControlGlyph.Bounds, Bounds);
				else
					paintEvent.Graphics.FillRectangle(GetParentBrush(), Bounds);
			}
			else
			{
				paintEvent.Graphics.FillRectangle(BackgroundBrush, Bounds);
			}

			if (_designer.ReportDesigner.DrawGrid)
			{
				// The saved state lets finally undo the translation even if grid drawing throws.
				var state = paintEvent.Graphics.Save();
				try
				{
					paintEvent.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);
					// After the translation the grid origin is the item's top-left corner, and
					// its size is taken from Bounds.
					DesignerHelpers.DrawGrid(paintEvent.Graphics, new Rectangle(0, 0, Bounds.Width, Bounds.Height), _designer.ReportDesigner, DesignerHelpers.GetBackgroundColor(_designer), _designer.ConversionService, DesignerHelpers.NeedsMajorLines(_designer.Component));
				}
				finally
				{
					paintEvent.Graphics.Restore(state);
				}
			}
		}

		internal Brush GetParentBrush()
		{
			ReportComponentDesigner designer = _designer;
			// A section ends the walk even if transparent; so does the first opaque designer. A
			// null brush or the end of the chain gives the Window brush.
			while (designer != null)
			{
				if (designer is SectionDesigner)
					return (designer.BackgroundBrush ?? SystemBrushes.Window);

				if (!designer.IsTransparent)
					return (designer.BackgroundBrush ?? SystemBrushes.Window);

				designer = designer.Parent;
			}
			return SystemBrushes.Window;
		}

		public override Control ComponentDesigner
		{
			get { return _designer; }
		}

		protected internal virtual ReportItemContainerAdapter Container
		{
			get { return _adapter; }
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls dispose the adapter only once.
			if (_isDisposed)
				return;

			_adapter.Dispose();

			_isDisposed = true;
		}

		internal override IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			var siteProvider = Component?.Site;
			// Without a site or designer host, not even the base snap glyphs are returned.
			if (siteProvider == null)
				return Enumerable.Empty<Glyph>();

			var designerHost = siteProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designerHost == null)
				return Enumerable.Empty<Glyph>();

			return DesignerHelpers.GetItemGlyphs(designerHost, _adapter.ReportItems).SelectMany(glyph => glyph.GetAllSnapGlyphs()).Concat(base.GetAllSnapGlyphs());
		}

		private readonly ReportItemContainerAdapter _adapter;
		private readonly ReportItemDesigner _designer;
		private bool _isDisposed;
	}
}
