/*
 * Paints a report-item container at design time and offers its contained items for snapping. Paint
 * skips the body when only the selection is being painted; otherwise it fills the background, then
 * overlays the grid when the report designer enables it. The fill comes from the body's design
 * image, the nearest opaque ancestor's brush, or this item's own brush. Disposal releases the
 * adapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ReportItemContainerGlyph : Glyph, IDisposable
	{
		private readonly ReportItemContainerAdapter _adapter;

		private readonly ReportItemDesigner _designer;

		private bool _isDisposed;

		/// <summary>
		/// Designer and adapter are rejected when null because Paint, GetParentBrush and Dispose
		/// dereference them without further checks.
		/// </summary>
		public ReportItemContainerGlyph(Behavior behavior, ReportItemDesigner designer, ReportItemContainerAdapter adapter)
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
		/// Points outside Bounds give null so other glyphs can claim them; anywhere inside, the
		/// behavior's cursor is returned.
		/// </summary>
		public override Cursor GetHitTest(Point p)
		{
			if (!Bounds.Contains(p))
			{
				return null;
			}

			return Behavior.Cursor;
		}

		public override void Paint(PaintEventArgs pe)
		{
			if (PaintSelectionOnly(pe))
			{
				return;
			}

			if (_designer.IsTransparent)
			{
				// A transparent item shows the body's design image only when the body has one and
				// IsTransparentParent holds; otherwise it takes the nearest opaque ancestor's
				// brush.
				if (_designer.BodyDesigner.DesignBackgroundImage != null && _designer.IsTransparentParent)
				{
					ReportHelper.FillBackgroundThroughRectangle(pe.Graphics, _designer.MetricsProvider, _designer.BodyDesigner.DesignBackgroundImage, _designer.BodyDesigner.ControlGlyph.Bounds, Bounds);
				}
				else
				{
					pe.Graphics.FillRectangle(GetParentBrush(), Bounds);
				}
			}
			else
			{
				pe.Graphics.FillRectangle(BackgroundBrush, Bounds);
			}

			// Draw grid if enabled.
			if (_designer.ReportDesigner.DrawGrid)
			{
				// The saved state is restored in finally so the translation cannot shift later
				// drawing on the same Graphics.
				var state = pe.Graphics.Save();

				try
				{
					pe.Graphics.TranslateTransform(Bounds.Left, Bounds.Top);
					// The translation puts this glyph's top-left corner at the origin, so the grid
					// rectangle starts at 0,0. Its size comes from Bounds.
					ReportHelper.DrawGrid(
						pe.Graphics,
						new Rectangle(0, 0, Bounds.Width, Bounds.Height),
						_designer.ReportDesigner,
						ReportHelper.GetBackgroundColor(_designer),
						_designer.ConversionService,
						ReportHelper.NeedsMajorLines(_designer.Component));
				}
				finally
				{
					pe.Graphics.Restore(state);
				}
			}
		}

		internal Brush GetParentBrush()
		{
			// Example: a transparent item inside an opaque rectangle inside a section gets the
			// rectangle's brush, or the Window brush if that rectangle has none.
			ReportComponentDesigner item = _designer;
			while (item != null)
			{
				if (item is SectionDesigner)
				{
					return item.BackgroundBrush ?? SystemBrushes.Window;
				}

				if (!item.IsTransparent)
				{
					return item.BackgroundBrush ?? SystemBrushes.Window;
				}

				item = item.Parent;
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

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls release the adapter only once.
			if (_isDisposed)
			{
				return;
			}

			_adapter.Dispose();

			_isDisposed = true;
		}

		internal override IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// An unsited component or a missing designer host yields no snap glyphs rather than an
			// error.
			var sp = Component?.Site;
			if (sp == null)
			{
				return Enumerable.Empty<Glyph>();
			}

			var host = sp.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return Enumerable.Empty<Glyph>();
			}

			return ReportHelper.GetItemGlyphs(host, _adapter.ReportItems)
						   .SelectMany(g => g.GetAllSnapGlyphs())
						   .Concat(base.GetAllSnapGlyphs());
		}
	}
}
