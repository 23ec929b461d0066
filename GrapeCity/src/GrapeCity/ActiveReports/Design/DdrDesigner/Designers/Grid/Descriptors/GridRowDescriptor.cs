/*
 * Presents one grid row as a separate design-time component whose Height can be edited and whose
 * cells' report items can be listed. Initialize binds the GridViewModel that every member reads.
 * Without that binding, whether before Initialize or after disposal, members fall back to an empty
 * collection or zero height. Height changes go through the view model's ResizeRow inside one
 * ComponentUpdate on the designer's component.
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
	internal sealed class GridRowDescriptor : GridRowColumn
	{
		/// <summary>
		/// Zero-based position in the view model's Rows; an Index not below Rows.Count makes the
		/// reading members throw InvalidOperationException.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// True if the row should not be deselected because of other report items being created or moved
		/// </summary>
		public bool KeepSelected { get; set; }

		private GridViewModel _viewModel;

		public void Initialize(GridViewModel viewModel)
		{
			_viewModel = viewModel;
			ActionLists.Add(new ReportItemActionList(this));
			Initialize();
			Disposed += (s, arg) => { _viewModel = null; };
		}

		public override PageReportModel.ReportItem Parent => _viewModel?.Designer?.Component != null ? (PageReportModel.ReportItem)_viewModel.Designer.Component : null;

		public override Control Designer => _viewModel != null ? _viewModel.Designer : null;

		public override ReportItemCollection GetReportItems()
		{
			var reportItemCollection = new ReportItemCollection();
			if (_viewModel == null)
				return reportItemCollection;

			if (Index >= _viewModel.Rows.Count)
				throw new InvalidOperationException();

			var row = _viewModel.Rows[Index];
			var cells = _viewModel.GetCellsForRows(new List<Row> { row });
			foreach (var cell in cells)
				reportItemCollection.Add(cell.ReportItem);

			return reportItemCollection;
		}

		[ShadowProperty("PropertyRowHeight", "PropertyRowHeightDescription")]
		[LocalizedCategory("Layout")]
		public PageReportModel.Length Height
		{
			get
			{
				if (_viewModel == null)
					return PageReportModel.Length.Zero;

				if (Index >= _viewModel.Rows.Count)
					throw new InvalidOperationException();

				return _viewModel.Rows[Index].Height;
			}

			set
			{
				if (_viewModel == null)
					return;

				if (Index >= _viewModel.Rows.Count)
					throw new InvalidOperationException();

				// With only one row the height cannot be redistributed, so the new value is
				// dropped.
				if (_viewModel.Rows.Count <= 1)
					return;

				var row = _viewModel.Rows[Index];
				if (row.Height == value)
					return;

				var designer = _viewModel.Designer;
				PageReportModel.Length minWidth = designer.DesignerCultureService.GridUIMinCellSize.Height;
				PageReportModel.Length initialHeight = designer.ComponentHeight;
				// Heights under the culture's minimum cell height are lifted to it; diff is the
				// signed change the row needs.
				PageReportModel.Length updatedLength = value >= minWidth ? value : minWidth;
				var rowHeight = row.Height;
				PageReportModel.Length diff = updatedLength - rowHeight;
				PageReportModel.Length zeroLength = designer.DesignerCultureService.ZeroLength;

				using (new ComponentUpdate(designer.Component))
				{
					// In a parent grid, the remaining rows absorb the change by height share, e.g.
					// rows 2in and 1in beside the edited 1in row, with diff 0.6in, get deltas of
					// -0.4in and -0.2in; diff is then recomputed as component height minus the
					// summed row heights.
					if (designer.IsParentGrid && ReportDesignHelpers.ApproxGreater(initialHeight, rowHeight))
					{
						foreach (var otherRow in _viewModel.Rows.Where(a => a != row))
							_viewModel.ResizeRow(otherRow, PageReportModel.Length.Multiply(diff, -otherRow.Height.ToTwips() / (initialHeight - rowHeight).ToTwips()), zeroLength);

						diff = initialHeight - _viewModel.Rows.Select(a => a.Height)
						.Aggregate<PageReportModel.Length, PageReportModel.Length>(zeroLength, (a, b) => a + b);
					}

					var dimensions = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth, designer.ComponentHeight + diff));
					// When growing, nothing changes if the restricted height is no taller than the
					// current component height.
					if (diff >= PageReportModel.Length.Zero && dimensions.Height <= designer.ComponentHeight)
						return;

					_viewModel.ResizeRow(row, diff, zeroLength);
					// A row in a parent grid resizes without changing ComponentSize; otherwise the
					// restricted size is applied.
					if (designer.IsParentGrid)
						return;

					designer.SetShadowProperty("ComponentSize", dimensions);
				}
			}
		}

		public override string GetComponentName()
		{
			return $"{Parent.Name}_Row{Index + 1}";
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
