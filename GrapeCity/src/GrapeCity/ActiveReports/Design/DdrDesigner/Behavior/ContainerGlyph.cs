using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Cursor = System.Windows.Forms.Cursor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Glyph of a report item that contains other report items.
	/// </summary>
	public class ContainerGlyph : Glyph, IDisposable
	{
		/// <summary>
		/// The glyph owns this adapter and disposes it in Dispose.
		/// </summary>
		private readonly ReportItemContainerAdapter _adapter;
		private readonly ReportItemDesigner _designer;
		private bool _isDisposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerGlyph"/> class.
		/// </summary>
		/// <param name="behavior">The behavior.</param>
		/// <param name="designer">The designer.</param>
		/// <param name="adapter">The adapter.</param>
		public ContainerGlyph(Behavior behavior, ReportItemDesigner designer, ReportItemContainerAdapter adapter)
			: base(behavior)
		{
			// Both arguments are required; the glyph dereferences them during painting and
			// snapping without further null checks.
			if (adapter == null)
				throw new ArgumentNullException("adapter");
			if (designer == null)
				throw new ArgumentNullException("designer");
			_designer = designer;
			_adapter = adapter;
		}

		internal override bool CanBeTransparent { get { return true; } }

		#region Glyph methods
		/// <summary>
		/// Performs hit testing at the specified point.
		/// </summary>
		/// <param name="p">The <see cref="T:System.Drawing.Point"/> to test.</param>
		/// <returns>according to the hit test <see cref="T:System.Windows.Forms.Cursor"/></returns>
		public override Cursor GetHitTest(Point p)
		{
			if (!this.Bounds.Contains(p))
				return null;

			return this.Behavior.Cursor;
		}

		/// <summary>
		/// Called when the System.Windows.Forms.PaintEventArgs is being changed.
		/// </summary>
		/// <param name="pe">The <see cref="T:System.Windows.Forms.PaintEventArgs"/> is being changed.</param>
		public override void Paint(PaintEventArgs pe)
		{
			// Backgrounds and the grid are skipped when only the selection is being painted.
			if (!PaintSelectionOnly(pe))
			{
				// A transparent item shows whatever lies behind it. That is the body's design
				// background image when the parent is also transparent, and otherwise the nearest
				// opaque ancestor's brush.
				if (_designer.IsTransparent)
				{
					if (_designer.BodyDesigner.DesignBackgroundImage != null)
					{
						if (_designer.IsTransparentParent)
						{
							// The image is positioned relative to the body glyph's bounds, so only
							// the part under this item is filled and it lines up with the body.
							ReportDesignHelpers.FillBackgroundThroughRectangle(pe.Graphics, this._designer.MetricsProvider,
								this._designer.BodyDesigner.DesignBackgroundImage, this._designer.BodyDesigner.ControlGlyph.Bounds,
								this.Bounds);
						}
						else
						{
							pe.Graphics.FillRectangle(this.GetParentBrush(), this.Bounds);
						}
					}
					else
					{
						pe.Graphics.FillRectangle(this.GetParentBrush(), this.Bounds);
					}
				}
				else
				{
					pe.Graphics.FillRectangle(this.BackgroundBrush, this.Bounds);
				}
				if (_designer.ReportDesigner.DrawGrid)
				{
					// Saving and restoring the graphics state keeps the translation from leaking
					// into later glyphs, even if grid drawing throws.
					var state = pe.Graphics.Save();
					try
					{
						// The grid is drawn in glyph-local coordinates starting at the item's
						// top-left corner, so grid lines start at the item's own origin.
						pe.Graphics.TranslateTransform(this.Bounds.Left, this.Bounds.Top);
						// The grid covers the item's own size, whatever the clip rectangle.
						ReportDesignHelpers.DrawGrid(pe.Graphics, new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height),
							this._designer.ReportDesigner, ReportDesignHelpers.GetBackgroundColor(this._designer), this._designer.ConversionService,
							ReportDesignHelpers.NeedsMajorLines(this._designer.Component));
					}
					finally
					{
						pe.Graphics.Restore(state);
					}
				}
			}
		}

		/// <summary>
		/// This walks up through transparent designers to find the brush actually visible behind
		/// this item.
		/// </summary>
		internal Brush GetParentBrush()
		{
			ReportComponentDesigner current = this._designer;
			while (current != null)
			{
				// A section ends the walk whether or not it is transparent. A null brush, or
				// running out of parents, falls back to the window colour.
				if (current is SectionDesigner)
					return current.BackgroundBrush ?? SystemBrushes.Window;

				if (current.IsTransparent)
					current = current.Parent;
				else
					return current.BackgroundBrush ?? SystemBrushes.Window;
			}
			return SystemBrushes.Window;
		}

		/// <summary>
		/// Gets the <see cref="T:System.Windows.Forms.Control"/> associated with this <see cref="T:System.Windows.Forms.Design.Behavior.Glyph"/>.
		/// </summary>
		public override Control ComponentDesigner { get { return this._designer; } }

		#endregion

		/// <summary>
		/// Gets the Container that can contain children.
		/// </summary>
		/// <value>
		/// The container.
		/// </value>
		protected internal virtual ReportItemContainerAdapter Container { get { return _adapter; } }

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases the container adapter used by this glyph.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls are ignored, so the adapter is disposed at most once.
			if (_isDisposed)
				return;

			_adapter.Dispose();
			_isDisposed = true;
		}

		internal override IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// An unsited component or one without a designer host has no child glyphs to look up,
			// so only an empty sequence is returned.
			var serviceProvider = Component != null ? Component.Site : null;
			if (serviceProvider == null)
				return Enumerable.Empty<Glyph>();
			var host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return Enumerable.Empty<Glyph>();

			// Child items contribute their own snap targets recursively, and this glyph's own
			// targets are appended after them.
			return ReportDesignHelpers
				.GetItemGlyphs(host, _adapter.ReportItems)
				.SelectMany(a => a.GetAllSnapGlyphs()).Concat(base.GetAllSnapGlyphs());
		}
	}
}
