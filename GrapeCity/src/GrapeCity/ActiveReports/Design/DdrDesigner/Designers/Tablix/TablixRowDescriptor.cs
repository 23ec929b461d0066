/*
 * Exposes one row of a tablix designer as its own component, so it can be selected and its Height
 * edited in a property grid. Initialize must be called before use. Until then, or after disposal
 * clears the view model, the members return null, empty or zero. Index picks the row in the view
 * model. The Height setter resizes that row within the designer's size limits, inside a single
 * ComponentUpdate scope.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class TablixRowDescriptor : GridRowColumn
	{
		private TxViewModel _viewModel;

		public int Index { get; set; }

		public bool KeepSelected { get; set; }

		public void Initialize(TxViewModel vw)
		{
			this._viewModel = vw;
			this.ActionLists.Add(new ReportItemActionList(this));
			base.Initialize();
			base.Disposed += delegate(object sender, EventArgs e)
			{
				this._viewModel = null;
			};
		}

		public override ReportItem Parent
		{
			get
			{
				if (this._viewModel == null || this._viewModel.Designer == null)
				{
					return null;
				}
				return (ReportItem)this._viewModel.Designer.Component;
			}
		}

		public override System.Windows.Forms.Control Designer
		{
			get
			{
				if (this._viewModel == null)
				{
					return null;
				}
				return this._viewModel.Designer;
			}
		}

		public override ReportItemCollection GetReportItems()
		{
			ReportItemCollection reportItemCollection = new ReportItemCollection();
			if (this._viewModel == null)
			{
				return reportItemCollection;
			}
			// An Index past the row count throws instead of yielding an empty collection.
			if (this.Index >= this._viewModel.Rows.Count)
			{
				throw new InvalidOperationException();
			}
			TxRow row = this._viewModel.Rows[this.Index];
			TxViewModel viewModel = this._viewModel;
			List<TxRow> rows = new List<TxRow>();
			rows.Add(row);
			foreach (TxCell txCell in viewModel.GetCellsForRows(rows))
			{
				reportItemCollection.Add(txCell.ReportItem);
			}
			return reportItemCollection;
		}

		[ShadowProperty("PropertyRowHeight", "PropertyRowHeightDescription")]
		[LocalizedCategory("Layout")]
		public Length Height
		{
			get
			{
				if (this._viewModel == null)
				{
					return Length.Zero;
				}
				if (this.Index >= this._viewModel.Rows.Count)
				{
					throw new InvalidOperationException();
				}
				return this._viewModel.Rows[this.Index].Height;
			}
			set
			{
				if (this._viewModel == null)
				{
					return;
				}
				if (this.Index >= this._viewModel.Rows.Count)
				{
					throw new InvalidOperationException();
				}
				// With a single row, height edits are ignored.
				if (this._viewModel.Rows.Count <= 1)
				{
					return;
				}
				TxRow row = this._viewModel.Rows[this.Index];
				if (row.Height == value)
				{
					return;
				}
				TablixDesigner designer = this._viewModel.Designer;
				Length minHeight = this._viewModel.GetMinHeight(row);
				Length componentHeight = designer.ComponentHeight;
				// The requested value is raised to the row's minimum, and length2 becomes the
				// change from the current height. For example, with a minimum of 0.25in, a request
				// of 0.1in on a 1in row gives a change of -0.75in.
				Length length = ((value >= minHeight) ? value : minHeight);
				Length height = row.Height;
				Length length2 = length - height;
				Length zeroLength = designer.DesignerCultureService.ZeroLength;
				using (new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(designer.Component))
				{
					// In a grid parent whose height exceeds this row, the other rows absorb the
					// change in proportion to their share of the remaining height. For example,
					// with a component of 3in, a row of 1in, a change of +0.5in and two other 1in
					// rows, each other row changes by -0.5 × 1/2 = -0.25in. length2 is then
					// recomputed as the gap between the component height and the rows' new total.
					if (designer.IsParentGrid && ReportDesignHelpers.ApproxGreater(componentHeight, height))
					{
						foreach (TxRow txRow in this._viewModel.Rows.Where((TxRow a) => a != row))
						{
							this._viewModel.ResizeRow(txRow, Length.Multiply(length2, -txRow.Height.ToTwips() / (componentHeight - height).ToTwips()), zeroLength);
						}
						length2 = componentHeight - this._viewModel.Rows.Select((TxRow a) => a.Height).Aggregate(zeroLength, (Length a, Length b) => a + b);
					}
					DesignSize designSize = designer.RestrictToMinMaxSize(new DesignSize(designer.ComponentWidth, designer.ComponentHeight + length2));
					// When the change is not negative but the size limit keeps the height from
					// growing, the row is left unchanged.
					if (length2 >= Length.Zero && designSize.Height <= designer.ComponentHeight)
					{
						return;
					}
					this._viewModel.ResizeRow(row, length2, zeroLength);
					// Grid parents pull their sizes from the view model. Other designers get the
					// limited size written to ComponentSize.
					if (designer.IsParentGrid)
					{
						designer.SyncSizesWithViewModel();
						designer.ViewModel.Update(false);
					}
					else
					{
						designer.SetShadowProperty("ComponentSize", designSize);
					}
				}
			}
		}

		public override string GetComponentName()
		{
			// Row numbers are one-based, so a parent named Table1 with Index 0 gives
			// "Table1_Row1".
			return string.Format("{0}_Row{1}", this.Parent.Name, this.Index + 1);
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			// Every property shown for the row is read from this descriptor itself.
			return this;
		}
	}
}
