/*
 * Serves as the body glyph of a tablix-style designer, passing bounds, painting, snapping and hit
 * testing on to its view model and to the designers of the view model's cells. The constructor
 * stores the view model and its behavior. Bounds and Paint use the view model's fixed-size glyph
 * when one exists. Update puts the cell designers back into the designer's controls, lays them out
 * and restacks their glyphs through the behavior service. The hit tests look up the cell under the
 * point, and the selection test walks down through nested tablix designers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	using Point = System.Drawing.Point;
	internal class TxGlyph : ControlBodyGlyph
	{
		public override Behavior.Behavior Behavior => _behavior;

		public override Guid UIContext => ViewModel.Designer.GetUIContext();

		public TxGlyph(TxViewModel viewModel)
			: base(viewModel.Designer.BehaviorService, viewModel.Designer, null)
		{
			ViewModel = viewModel;
			// Behavior returns this stored value rather than reading ViewModel.Behavior on each
			// call.
			_behavior = ViewModel.Behavior;
		}

		public override Rectangle Bounds
		{
			get
			{
				if (ViewModel == null || ViewModel.FixedSizeGlyph == null)
				{
					return base.Bounds;
				}

				return ViewModel.FixedSizeGlyph.GetFixedSizeBounds();
			}
		}

		public override Rectangle ClipBounds
		{
			get
			{
				Rectangle retVal = ControlBounds;
				// A 100x40 control area gives a 101x41 clip, one extra pixel column on the right
				// and one extra row at the bottom.
				++retVal.Width;
				++retVal.Height;
				return retVal;
			}
		}

		protected internal override Rectangle ControlBounds
		{
			get
			{
				if (ViewModel == null)
				{
					return base.Bounds;
				}

				// Keeps the base location but takes the size from the designer.
				return new Rectangle(base.Bounds.Location, ViewModel.Designer.Size);
			}
		}

		internal override IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// With no cells, only the base snap glyphs are returned. Otherwise each cell
			// designer's snap glyphs come first and the base ones follow.
			if (ViewModel.Cells == null || ViewModel.Cells.Count == 0)
			{
				return base.GetAllSnapGlyphs();
			}

			List<Glyph> retVal = new List<Glyph>();
			foreach (TxCell cell in ViewModel.Cells)
            {
				retVal.AddRange(cell.ReportItemDesigner.ControlGlyph.GetAllSnapGlyphs());
			}
			retVal.AddRange(base.GetAllSnapGlyphs());

			return retVal;
		}

		/// <summary>
		/// Setup cells after undo/redo
		/// </summary>
		public void Update(bool clearControls = true)
		{
			// Rebuilds the designer's child controls from the cell list, skipping null cells and
			// cells without a designer.
			if (clearControls)
			{
				ViewModel.Designer.Controls.Clear();
				foreach (var cell in ViewModel.Cells)
				{
					if (cell != null)
					{
						var reportItemDesigner = cell.ReportItemDesigner;
						if (reportItemDesigner != null)
						{
							ViewModel.Designer.Controls.Add(reportItemDesigner);
						}
					}
				}

			}
			foreach (var cell in ViewModel.Cells)
			{
				var reportItemDesigner = cell.ReportItemDesigner;
				if (reportItemDesigner != null && reportItemDesigner.ControlGlyph != null)
				{
					var bounds = ViewModel.GetCellBounds(cell);
					if (reportItemDesigner.Bounds != bounds)
					{
						// reposition cell designer control and
						// update() will be called in bounds set handler 
						reportItemDesigner.Bounds = bounds;
					}
					// update() Move/Size controls inside report item designer
					BehaviorService.SendGlyphToBack(reportItemDesigner.ControlGlyph, this);
					
					// fix behaviors for contained items as in ReportItemDesigner.ResetControls.
					var container = reportItemDesigner as CompositeReportItemDesignerBase;
					if (container != null)
					{
						foreach (var itemGlyph in container.ContainerGlyphs)
						{
							BehaviorService.SendGlyphToBack(itemGlyph, reportItemDesigner.ControlGlyph);
						}
					}
					
					// Each nested report item designer, found recursively through Controls, has
					// its glyph brought in front of its parent's glyph, so deeper items stack
					// above their containers.
					foreach (var control in reportItemDesigner.Controls.OfType<ReportItemDesigner>().GetRecursive(e => e.Controls.OfType<ReportItemDesigner>()))
					{
						BehaviorService.BringGlyphToFront(control.ControlGlyph, control.Parent.ControlGlyph);
					}
				}
			}

		}

		public override void Paint(PaintEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentException("Invalind PaintEventArgs", nameof(e));
			}

			// The fixed-size frame is drawn first, so the base painting lands on top of it.
			if (ViewModel.FixedSizeGlyph != null)
			{
				ViewModel.FixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
			}

			base.Paint(e);
		}

		public override Cursor GetHitTest(Point p)
		{
			// When the behavior finds a composite designer's glyph under the point, this glyph
			// returns a null cursor.
			var glyph = (Behavior as TxBehavior).GetControlGlyphFromPoint(p);
			if (glyph != null && glyph.ComponentDesigner is IReportItemCompositeDesigner)
			{
				return null;
			}

			TxCell cell = ViewModel.GetCellFromPoint(p);

			if (cell == null)
			{
				return base.GetHitTest(p);
			}

			var cellDesigner = cell.ReportItemDesigner;

			// Only field-selector cell designers supply their own glyph's cursor. Every other cell
			// falls back to the base test.
			if (cellDesigner is IFieldSelectorDesigner)
			{
				return cellDesigner.ControlGlyph.GetHitTest(p);
			}

			return base.GetHitTest(p);
		}

		internal override Cursor GetHitSelectionTest(Point pointLocal)
		{
			// Without Ctrl held, a point over a cell that is already selected, at any nesting
			// depth, yields null. With Ctrl held, the base test always runs.
			if (Control.ModifierKeys != Keys.Control)
			{
				if (TestSubCellsSelected(pointLocal))
				{
					return null;
				}
			}

			return base.GetHitTest(pointLocal);
		}

		private bool TestSubCellsSelected(Point p)
		{
			// Walks from this view model down through the nested cells at p. A non-tablix cell
			// ends the walk and counts only if its component is selected. A tablix cell counts if
			// its component is selected or it has selected cells; otherwise the walk moves into
			// its view model. No cell at p gives false.
			var vm = ViewModel;
			bool retVal = false;
			while (vm != null)
			{
				var c = vm.GetCellFromPoint(p);
				if (c == null)
				{
					break;
				}

				var cellItemDesigner = c.ReportItemDesigner;
				if (!(cellItemDesigner is TablixDesigner))
				{
					if (vm.Designer == null || vm.Designer.SelectionService == null ||
						  cellItemDesigner.Component == null || !vm.Designer.SelectionService.GetComponentSelected(cellItemDesigner.Component))
					{
						break;
					}
					retVal = true;
					break;
				}

				var sd = (TablixDesigner)cellItemDesigner;
				if (sd.ViewModel != null && sd.SelectionService != null && cellItemDesigner.Component != null)
				{
					retVal = sd.SelectionService.GetComponentSelected(cellItemDesigner.Component) ||
							(sd.ViewModel.SelectedCells != null && sd.ViewModel.SelectedCells.Cells.Count > 0);
				}
				if (retVal)
				{
					break;
				}
				vm = sd.ViewModel;
			}
			return retVal;
		}

		internal override object GetObjectAtPoint(Point p)
		{
			// With a cell under p, the object is the cell designer's component. Elsewhere the base
			// lookup decides.
			TxCell cell = ViewModel.GetCellFromPoint(p);

			if (cell == null)
			{
				return base.GetObjectAtPoint(p);
			}

			return cell.ReportItemDesigner.Component;
		}
	}
}
