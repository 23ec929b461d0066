/*
 * Provides the glyph for a tablix on the design surface. Its bounds come from the view model's
 * designer size, or from a fixed-size frame when one exists, and that frame is painted before the
 * base glyph. Hit testing, selection tests and object lookup first find the cell under the point,
 * then defer to that cell's report item designer. Update keeps the designer's child controls in
 * step with the view model's cells and restacks the glyphs so that cells sit behind the tablix and
 * nested items sit in front of their containers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Viewer.Common;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the Tablix glyph.</summary>
	internal class TxGlyph : ControlBodyGlyph
	{
		#region Fields

		/// <summary>The behavior</summary>
		private readonly TxBehavior _behavior;

		#endregion Fields

		#region Methods

		/// <summary>Initializes a new instance of the <see cref="TxGlyph"/> class.</summary>
		/// <param name="viewModel">The view model.</param>
		public TxGlyph(TxViewModel viewModel)
			: base(viewModel.Designer.BehaviorService, viewModel.Designer, null)
		{
			// ViewModel has to be assigned before _behavior is read, because the behavior comes
			// from it. The bound properties fall back to base.Bounds while ViewModel is null.
			ViewModel = viewModel;
			_behavior = ViewModel.Behavior;
		}

		#endregion Methods

		#region Properties

		/// <summary>Gets a clip bounds.</summary>
		/// <value>Clip bounds.</value>
		public override Rectangle ClipBounds
		{
			get
			{
				// The width and height each grow by one pixel, so an outline drawn on the right
				// and bottom edges falls inside the clip. For example, bounds of 100x50 give a
				// clip of 101x51.
				var clipBounds = ControlBounds;
				++clipBounds.Width;
				++clipBounds.Height;
				return clipBounds;
			}
		}

		/// <summary>Gets the control bounds.</summary>
		/// <value>The control bounds.</value>
		protected internal override Rectangle ControlBounds => ViewModel == null ? base.Bounds : new Rectangle(base.Bounds.Location, ViewModel.Designer.Size);

		/// <summary>Gets a bounds.</summary>
		/// <value>The bounds.</value>
		public override Rectangle Bounds => ViewModel == null || ViewModel.FixedSizeGlyph == null ? base.Bounds : ViewModel.FixedSizeGlyph.GetFixedSizeBounds();

		/// <summary>
		/// Gets the <see cref="Behavior.Behavior" /> that adds behavior logic to this Glyph.
		/// </summary>
		public override Behavior.Behavior Behavior => _behavior;

		/// <summary>Gets the UI context.</summary>
		/// <value>The UI context.</value>
		public override Guid UIContext => ViewModel.Designer.GetUIContext();

		/// <summary>Gets the view model.</summary>
		/// <value>The view model.</value>
		public TxViewModel ViewModel { get; private set; }

		/// <summary>Gets the snap glyphs.</summary>
		/// <returns>
		/// The <see cref="Glyph"/> Glyphs collection.
		/// </returns>
		internal override IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// With no cells, only the tablix's own snap glyphs are returned. Otherwise every cell
			// designer's snap glyphs are collected first, and the tablix's own are appended last.
			if (ViewModel.Cells == null || ViewModel.Cells.Count == 0)
			{
				return base.GetAllSnapGlyphs();
			}
			var snapGlyphsTotal = new List<Glyph>();

			foreach (var c in ViewModel.Cells)
			{
				snapGlyphsTotal.AddRange(c.ReportItemDesigner.ControlGlyph.GetAllSnapGlyphs());
			}
			snapGlyphsTotal.AddRange(base.GetAllSnapGlyphs());
			return snapGlyphsTotal;
		}

		/// <summary>Updates the glyph.</summary>
		/// <param name="clearControls">Clear controls otherwise not.</param>
		public void Update(bool clearControls = true)
		{
			// When clearing, the designer's controls are rebuilt from the cells in order, skipping
			// null cells and cells without a designer. Passing false keeps the existing controls
			// and only refreshes bounds and stacking.
			if (clearControls)
			{
				ViewModel.Designer.Controls.Clear();
				foreach (var c in ViewModel.Cells)
				{
					if (c != null)
					{
						var designer = c.ReportItemDesigner;
						if (designer != null)
						{
							ViewModel.Designer.Controls.Add(designer);
						}
					}
				}
			}

			// Each cell designer that has a glyph is moved to its cell rectangle, and its glyph is
			// sent behind this tablix glyph. A composite designer's container glyphs are then sent
			// behind that cell glyph.
			foreach (var c in ViewModel.Cells)
			{
				var designer = c.ReportItemDesigner;
				if (designer != null && designer.ControlGlyph != null)
				{
					var rect = ViewModel.GetCellBounds(c);
					if (designer.Bounds != rect)
					{
						designer.Bounds = rect;
					}
					BehaviorService.SendGlyphToBack(designer.ControlGlyph, this);
					if (designer is CompositeReportItemDesignerBase compositeDesigner)
					{
						foreach (var containerGlyph in compositeDesigner.ContainerGlyphs)
						{
							BehaviorService.SendGlyphToBack(containerGlyph, designer.ControlGlyph);
						}
					}

					// GetRecursive walks nested ReportItemDesigner controls at every depth. Each
					// one is brought in front of its parent's glyph, so deeper items stay
					// clickable above their containers.
					foreach (var control in designer.Controls.OfType<ReportItemDesigner>().GetRecursive(control => control.Controls.OfType<ReportItemDesigner>()))
					{
						BehaviorService.BringGlyphToFront(control.ControlGlyph, control.Parent.ControlGlyph);
					}
				}
			}
		}

		/// <summary>Paint the glyph.</summary>
		/// <param name="e">The paint event args.</param>
		/// <exception cref="ArgumentException">The paint event args cannot be null - e</exception>
		public override void Paint(PaintEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentException("Invalind PaintEventArgs", nameof(e));
			}
			// The fixed-size frame is drawn first, so whatever base.Paint draws lies over it.
			if (ViewModel.FixedSizeGlyph != null)
			{
				ViewModel.FixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
			}
			base.Paint(e);
		}

		/// <summary>Gets the hit test.</summary>
		/// <param name="point">The point.</param>
		/// <returns>Hit test result.</returns>
		public override Cursor GetHitTest(Point point)
		{
			// Over the glyph of a composite item designer, the tablix offers no cursor and returns
			// null.
			if (((TxBehavior)Behavior).GetControlGlyphFromPoint(point) is Glyph glyph && glyph.ComponentDesigner is IReportItemCompositeDesigner)
			{
				return null;
			}
			var cell = ViewModel.GetCellFromPoint(point);
			if (cell == null)
			{
				return base.GetHitTest(point);
			}
			var designer = cell.ReportItemDesigner;
			// Only field-selector designers supply their own cursor. Any other cell, or a point
			// outside every cell, gets the tablix's base cursor.
			if (designer is IFieldSelectorDesigner)
			{
				return designer.ControlGlyph.GetHitTest(point);
			}
			return base.GetHitTest(point);
		}

		/// <summary>
		/// Holding Shift skips the sub-cell check and always runs the base hit test. Without Shift,
		/// a point over an already selected nested item returns null.
		/// </summary>
		internal override Cursor GetHitSelectionTest(Point point)
		{
			if (Control.ModifierKeys != Keys.Shift)
			{
				if (this.TestSubCellsSelected(point))
				{
					return null;
				}
			}
			return base.GetHitTest(point);
		}

		/// <summary>
		/// Walks down through nested tablixes at the point. At each level it finds the cell under
		/// the point. A non-tablix item yields true only if its component is selected. A nested
		/// tablix yields true if it is selected or has selected cells; otherwise the search
		/// descends into that tablix's view model. If no cell is found, or a service is missing,
		/// the result is false. Example: an outer cell holds an unselected inner tablix whose cell
		/// under the point holds a selected textbox, so the result is true.
		/// </summary>
		private bool TestSubCellsSelected(Point point)
		{
			var viewModel = this.ViewModel;
			bool result = false;
			while (viewModel != null)
			{
				TxCell cellFromPoint = viewModel.GetCellFromPoint(point);
				if (cellFromPoint == null)
				{
					break;
				}
				ReportItemDesigner reportItemDesigner = cellFromPoint.ReportItemDesigner;
				if (!(reportItemDesigner is TablixDesigner))
				{
					if (viewModel.Designer == null || viewModel.Designer.SelectionService == null || reportItemDesigner.Component == null || !viewModel.Designer.SelectionService.GetComponentSelected(reportItemDesigner.Component))
					{
						break;
					}
					result = true;
					break;
				}
				else
				{
					var tablixDesigner = (TablixDesigner)reportItemDesigner;
					if (tablixDesigner.ViewModel != null && tablixDesigner.SelectionService != null && reportItemDesigner.Component != null)
					{
						result = (tablixDesigner.SelectionService.GetComponentSelected(reportItemDesigner.Component) || (tablixDesigner.ViewModel.SelectedCells != null && tablixDesigner.ViewModel.SelectedCells.Cells.Count > 0));
					}
					if (result)
					{
						break;
					}
					// The loop ends only through the breaks above: no cell at the point, a
					// non-tablix item, or a positive result.
					viewModel = tablixDesigner.ViewModel;
				}
			}
			return result;
		}

		/// <summary>Gets the object at point.</summary>
		/// <param name="point">The point.</param>
		/// <returns>The object.</returns>
		internal override object GetObjectAtPoint(Point point)
		{
			// A point inside a cell resolves to that cell's report item component, not the tablix.
			// Points outside every cell go to the base lookup.
			TxCell cell = ViewModel.GetCellFromPoint(point);
			if (cell == null)
			{
				return base.GetObjectAtPoint(point);
			}
			return cell.ReportItemDesigner.Component;
		}

		#endregion Properties
	}
}
