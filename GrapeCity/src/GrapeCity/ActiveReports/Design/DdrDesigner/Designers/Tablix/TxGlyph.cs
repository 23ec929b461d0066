/*
 * Adorner glyph for a tablix on the design surface. It takes its view model and behavior at
 * construction and sizes itself from the fixed-size glyph when one exists. Update moves each
 * cell's report item designer into the tablix designer's controls, sets its bounds from the view
 * model and fixes glyph z-order. Hit tests, selection tests and object lookup look up the cell
 * under the point first and delegate to that cell's item. Nested tablixes are walked level by
 * level. TxGroup holds one group's span and member.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.Viewer.Common;
using Cursor = System.Windows.Forms.Cursor;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	using Point = System.Drawing.Point;
	/// <exclude />
	internal class TxGlyph : ControlBodyGlyph
	{
		#region Fields

		private readonly TxBehavior _behavior;
		#endregion

		#region Properties

		public TxViewModel ViewModel { get; private set; }

		public override Behavior.Behavior Behavior
		{
			get { return _behavior; }
		}

		public override Guid UIContext
		{
			get { return ViewModel.Designer.GetUIContext(); }
		}

		#endregion

		#region Constructors

		public TxGlyph(TxViewModel a) : base(a.Designer.BehaviorService, a.Designer, null)
		{
			ViewModel = a;
			// Behavior is taken from the view model once, so later changes to the view model's
			// behavior are not seen.
			_behavior = ViewModel.Behavior;
		}

		#endregion

		#region Rendering

		#region Bounds

		public override Rectangle Bounds
		{
			get
			{
				// With a fixed-size glyph present, bounds come from it rather than from the
				// control size.
				if (ViewModel == null || ViewModel.FixedSizeGlyph == null)
					return base.Bounds;
				return ViewModel.FixedSizeGlyph.GetFixedSizeBounds();
			}
		}

		public override Rectangle ClipBounds
		{
			get
			{
				// One pixel more each way, e.g. a 100×50 control clips to 101×51, keeping outlines
				// on the right and bottom edges inside the clip.
				var a = ControlBounds;
				a.Width += 1;
				a.Height += 1;
				return a;
			}
		}

		// Gets the control bounds.
		protected internal override Rectangle ControlBounds
		{
			get
			{
				if (ViewModel == null)
					return base.Bounds;
				// Keeps the base location but takes the size from the tablix designer, ignoring
				// any fixed-size bounds.
				return new Rectangle(base.Bounds.Location, ViewModel.Designer.Size);
			}
		}

		#endregion

		internal override IEnumerable<Glyph> GetAllSnapGlyphs()
		{
			// With no cells, only the base snap glyphs are returned. Otherwise each cell's snap
			// glyphs come first, followed by the base ones.
			if (ViewModel.Cells == null || ViewModel.Cells.Count == 0)
				return base.GetAllSnapGlyphs();
			var a = new List<Glyph>();
			foreach (var b in ViewModel.Cells)
			{
				a.AddRange(b.ReportItemDesigner.ControlGlyph.GetAllSnapGlyphs());
			}
			a.AddRange(base.GetAllSnapGlyphs());
			return a;
		}

		// Updates the glyph.
		public void Update(bool a = true)
		{
			// Rebuilding controls clears the list and re-adds each non-null cell designer. Passing
			// false keeps the current controls and only refreshes bounds and z-order.
			if (a)
			{
				ViewModel.Designer.Controls.Clear();
				foreach (var b in ViewModel.Cells)
				{
					if (b != null)
					{
						var d = b.ReportItemDesigner;
						if (d != null)
						{
							ViewModel.Designer.Controls.Add(d);
						}
					}
				}
			}
			foreach (var b in ViewModel.Cells)
			{
				var c = b.ReportItemDesigner;
				if (c?.ControlGlyph != null)
				{
					var e = ViewModel.GetCellBounds(b);
					// Bounds are assigned only when they differ from the cell bounds the view
					// model computes.
					if (c.Bounds != e)
					{
						c.Bounds = e;
					}
					// Each cell glyph goes behind this glyph, and a composite item's container
					// glyphs go behind that cell glyph.
					BehaviorService.SendGlyphToBack(c.ControlGlyph, this);
					if (c is CompositeReportItemDesignerBase)
					{
						var cp = c as CompositeReportItemDesignerBase;
						foreach (Glyph d in cp.ContainerGlyphs)
						{
							BehaviorService.SendGlyphToBack(d, c.ControlGlyph);
						}
					}
					// Walks every nested report item designer and brings its glyph in front of its
					// parent's. This runs after the send-to-back calls, so nested items stay above
					// their containers.
					foreach (var d in c.Controls.OfType<ReportItemDesigner>().GetRecursive(cr => cr.Controls.OfType<ReportItemDesigner>()))
					{
						BehaviorService.BringGlyphToFront(d.ControlGlyph, d.Parent.ControlGlyph);
					}
				}
			}
		}
		#endregion

		#region Drawing

		public override void Paint(PaintEventArgs e)
		{
			if (ViewModel.FixedSizeGlyph != null)
			{
				// The frame is drawn before the base paint, so base content covers it where they
				// overlap.
				ViewModel.FixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
			}
			base.Paint(e);
		}
		#endregion

		#region HitTests

		public override Cursor GetHitTest(Point a)
		{
			var b = (Behavior as TxBehavior).GetControlGlyphFromPoint(a);
			// A null cursor over a composite item's glyph lets that item take the hit.
			if (b != null && b.ComponentDesigner is IReportItemCompositeDesigner)
			{
				return null;
			}
			var cell = ViewModel.GetCellFromPoint(a);
			if (cell == null)
				return base.GetHitTest(a);
			var rid = cell.ReportItemDesigner;
			// Only field-selector items get their own cursor. Any other cell falls back to the
			// base hit test.
			if (rid is IFieldSelectorDesigner)
				return rid.ControlGlyph.GetHitTest(a);
			return base.GetHitTest(a);
		}

		internal override Cursor GetHitSelectionTest(Point a)
		{
			// Only exactly Shift counts; Shift combined with other keys is treated like no Shift.
			if (System.Windows.Forms.Control.ModifierKeys != Keys.Shift)
			{
				if (TestSubCellsSelected(a))
				{
					return null;
				}
			}
			return base.GetHitTest(a);
		}

		/// <summary>
		/// Descends through nested tablixes under the point. It returns true when a nested tablix
		/// is selected or has selected cells, or when the innermost non-tablix item is selected in
		/// its level's selection service. Example: an outer cell holds an inner tablix whose cell
		/// holds a selected text box. The inner tablix is neither selected nor holds cells, so the
		/// walk descends, finds the text box selected, and returns true.
		/// </summary>
		private bool TestSubCellsSelected(Point point)
		{
			var viewModel = ViewModel;
			var res = false;
			while (viewModel != null)
			{
				var cell = viewModel.GetCellFromPoint(point);
				if (cell == null)
					break;
				var item = cell.ReportItemDesigner;
				if (item is TablixDesigner)
				{
					var tx = (TablixDesigner)item;
					if (tx.ViewModel != null && tx.SelectionService != null && item.Component != null)
					{
						res = tx.SelectionService.GetComponentSelected(item.Component) || tx.ViewModel.SelectedCells != null && tx.ViewModel.SelectedCells.Cells.Count > 0;
						if (res)
							break;
					}
					// Moves one nesting level down; the loop ends when no cell lies under the
					// point.
					viewModel = ((TablixDesigner)item).ViewModel;
				}
				else
				{
					if (viewModel.Designer != null && viewModel.Designer.SelectionService != null && item.Component != null && viewModel.Designer.SelectionService.GetComponentSelected(item.Component))
					{
						res = true;
						break;
					}
					break;
				}
			}
			return res;
		}
		#endregion

		#region GetObjectAtPoint

		internal override object GetObjectAtPoint(Point point)
		{
			var cell = ViewModel.GetCellFromPoint(point);
			if (cell == null)
				return base.GetObjectAtPoint(point);
			// Returns the cell item's component rather than its designer.
			return cell.ReportItemDesigner.Component;
		}

		#endregion
	}

	/// <summary>
	/// Describes one group span (Start to End), its Level and Depth, and the member and group
	/// designers it belongs to.
	/// </summary>
	internal class TxGroup
	{
		#region Properties

		public int Start { get; set; }

		public int End { get; set; }

		public int Level { get; set; }

		public int Depth { get; set; }

		public TxMemberDesigner Member { get; set; }

		public GroupDesigner Group { get; set; }
		#endregion

		#region Methods

		public List<TxGroup> SubGroups(IEnumerable<TxGroup> groups)
		{
			var root = Member.Component.Adapt();
			// Traverses the adapted member tree from this group's member, with a predicate true
			// only for nodes other than the root that have a Color. The given groups whose member
			// component matches one of those nodes are kept in their input order.
			var subGroups = new[] { root }.Traverse(c => c.Children, true, c => !c.Equals(root) && c.Color != null).ToList();
			return groups.Where(group => subGroups.Any(x => (PageReportModel.TablixMember)x.Item == group.Member.Component)).ToList();
		}
		#endregion

		#region Constructors

		public TxGroup()
		{
		}
		#endregion
	}
}
