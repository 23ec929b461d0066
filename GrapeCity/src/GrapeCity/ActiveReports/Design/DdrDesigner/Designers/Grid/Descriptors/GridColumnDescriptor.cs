/*
 * Exposes one grid column as its own design-time component, so its Width can be edited and its
 * cells' report items gathered. Initialize must run first to bind the shared GridViewModel. Before
 * that, or after disposal clears the binding, members return empty or zero results. The Width
 * setter reads sizes from the view model's designer and resizes columns through the view model
 * inside one ComponentUpdate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Descriptors
{
	internal sealed class GridColumnDescriptor : GridRowColumn
	{
		/// <summary>
		/// Position in the view model's Columns list; members that read a column throw
		/// InvalidOperationException when it is not below Columns.Count.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// True if the column should not be deselected because of other report items being created or moved
		/// </summary>
		public bool KeepSelected { get; set; }

		private GridViewModel _viewModel;

		public void Initialize(GridViewModel viewModel)
		{
			_viewModel = viewModel;
			ActionLists.Add(new ReportItemActionList(this));
			Initialize();
			// Clearing the view model on disposal makes later calls return the empty results
			// below.
			Disposed += (s, arg) => { _viewModel = null; };
		}

		public override PageReportModel.ReportItem Parent => _viewModel?.Designer?.Component != null ? (PageReportModel.ReportItem)_viewModel.Designer.Component : null;

		public override Control Designer => _viewModel?.Designer;

		public override ReportItemCollection GetReportItems()
		{
			var reportItemCollection = new ReportItemCollection();
			if (_viewModel == null)
				return reportItemCollection;

			if (Index >= _viewModel.Columns.Count)
				throw new InvalidOperationException();

			var column = _viewModel.Columns[Index];
			var cells = _viewModel.GetCellsForColumns(new List<Column> { column });
			foreach (var cell in cells)
				reportItemCollection.Add(cell.ReportItem);

			return reportItemCollection;
		}

		[ShadowProperty("PropertyColumnWidth", "PropertyColumnWidthDescription")]
		[LocalizedCategory("Layout")]
		public PageReportModel.Length Width
		{
			get
			{
				if (_viewModel == null)
					return PageReportModel.Length.Zero;

				if (Index >= _viewModel.Columns.Count)
					throw new InvalidOperationException();

				return _viewModel.Columns[Index].Width;
			}

			set
			{
				if (_viewModel == null)
					return;

				if (Index >= _viewModel.Columns.Count)
					throw new InvalidOperationException();

				// A single column has no other column to share width with, so the edit is ignored.
				if (_viewModel.Columns.Count <= 1)
					return;

				var column = _viewModel.Columns[Index];
				if (column.Width == value)
					return;

				var designer = _viewModel.Designer;
				PageReportModel.Length minWidth = designer.DesignerCultureService.GridUIMinCellSize.Width;
				PageReportModel.Length initialWidth = designer.ComponentWidth;
				// A value below the culture's minimum cell width is raised to that minimum; diff
				// is positive to grow the column and negative to shrink it.
				PageReportModel.Length updatedLength = value >= minWidth ? value : minWidth;
				var columnWidth = column.Width;
				PageReportModel.Length diff = updatedLength - columnWidth;
				PageReportModel.Length zeroLength = designer.DesignerCultureService.ZeroLength;

				using (new ComponentUpdate(designer.Component))
				{
					// Inside a parent grid the other columns absorb diff in proportion to their
					// widths, e.g. diff 1in with two other 1in columns (2in remaining) passes each
					// a delta of -0.5in; diff then becomes the component width minus the new sum
					// of widths.
					if (designer.IsParentGrid && ReportDesignHelpers.ApproxGreater(initialWidth, columnWidth))
					{
						foreach (var otherColumn in _viewModel.Columns.Where(a => a != column))
							_viewModel.ResizeColumn(otherColumn, PageReportModel.Length.Multiply(diff, -otherColumn.Width.ToTwips() / (initialWidth - columnWidth).ToTwips()), zeroLength);

						diff = initialWidth - _viewModel.Columns.Select(a => a.Width)
						.Aggregate<PageReportModel.Length, PageReportModel.Length>(zeroLength, (a, b) => a + b);
					}

					var dimensions = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth + diff, designer.ComponentHeight));
					// A growth that the min/max limit keeps from widening the component leaves the
					// column unchanged.
					if (diff >= PageReportModel.Length.Zero && dimensions.Width <= designer.ComponentWidth)
						return;

					_viewModel.ResizeColumn(column, diff, zeroLength);
					if (designer.IsParentGrid)
						return;

					designer.SetShadowProperty("ComponentSize", dimensions);
				}
			}
		}

		public override string GetComponentName()
		{
			// Index is zero-based, so parent Table1 with Index 0 gives Table1_Column1.
			return $"{Parent.Name}_Column{Index + 1}";
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
	}
}
