/*
 * Declares nested types for the table designer: delegate signatures for column add, column remove
 * and resize notifications, border-side flags, the list of cell regions laid over the grid, and
 * the smart panel page identifiers. TableCells turns each model TableCell into a CellRegion. It
 * sites the cell's single report item with the designer host, fetches that item's designer, and
 * registers a matching TableCellDesigner in the internal designer's Cells collection. The lookups
 * scan the list linearly, either by top-left position or by report item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Expressions;
using sd = System.Drawing;

using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
	{
	    public delegate void AddedColumnHandler( int columnIndex ); 
		public delegate void RemovedColumnHandler( int columnIndex );
		public delegate void ResizedTableHandler( IList<Length> widths );
		private delegate void RowPatchAction( TableRowCollection rows, int index );

		internal sealed partial class TableActionList : FontCommandDesigner
		{
			/// <summary>
			/// Values combine bitwise; for example, Top | Bottom is 1 + 8 = 9 and describes two
			/// border sides at once.
			/// </summary>
			[ FlagsAttribute ]
			private enum BorderFlags
			{
				None = 0,
				Top = 1,
				Left = 2,
				Right = 4,
				Bottom = 8,
			}
		}

		private sealed class TableCells : CellRegionList
		{
			private readonly TableDesigner designer = null;

			public TableCells( TableDesigner designer )
			{
				this.designer = designer;
			}

			/// <summary>
			/// Whatever CreateGridCell returns, including null, is appended here, and both GetCell
			/// overloads tolerate such null entries.
			/// </summary>
			public void Add( TableCell cell, int firstRow, int firstColumn )
			{
				TableCellDesigner cellDesigner;
				base.Add( CreateGridCell( cell, firstRow, firstColumn, out cellDesigner ) );
				designer.InternalDesigner.Cells.Add( cellDesigner );
			}

			/// <summary>
			/// Only a cell holding exactly one report item gets a region. An empty cell, a cell
			/// with several items, a missing host, or an item without a ReportItemDesigner all
			/// yield null. The region spans RowSpan rows and ColSpan columns from the given origin;
			/// for example, origin (2,0) with ColSpan 3 covers columns 0 to 2 of row 2.
			/// </summary>
			private CellRegion CreateGridCell( TableCell cell, int firstRow, int firstColumn, out TableCellDesigner cellDesigner )
			{
				cellDesigner = null;
				if( cell == null ) return null;
				if( cell.ReportItems.Count != 1 ) return null;
				
				IDesignerHost host = designer.GetDesignerHost();
				if( host == null ) return null;
				
				// The item is sited with the host first so that host.GetDesigner below can find a
				// designer for it.
				DesignerHelpers.SiteReportComponent( host, cell.ReportItems[ 0 ] );
				ReportItemDesigner cellItemDesigner = host.GetDesigner( cell.ReportItems[ 0 ] ) as ReportItemDesigner;
				if( cellItemDesigner == null ) return null;

				cellDesigner = new TableCellDesigner( cell );
				if( cellItemDesigner is TextBoxDesigner )
				{
					// T46539: Initialize and adds a shadow property for TableCell.AutoMerge.
					var prop = cellDesigner.AutoMergeProperty;
					cellItemDesigner.ShadowProperties[ prop.Name ] = prop;
				}

				return new CellRegion( cellItemDesigner, firstRow, cell.RowSpan, firstColumn, cell.ColSpan, CellRegion.Designation.Default );
			}

			/// <summary>
			/// Matches only a region's top-left origin. A coordinate that lies inside a merged cell
			/// but is not its origin returns null.
			/// </summary>
			public CellRegion GetCell( int r, int c )
			{
				foreach( CellRegion cell in this )
				{
					if( cell != null && cell.FirstRow == r && cell.FirstColumn == c )
					{
						return cell;
					}
				}
				return null;
			}

			/// <summary>
			/// Prefers the region's DesignatedItem and falls back to its designer's component, so
			/// the item is found either way. The null-conditional chain keeps null entries from
			/// throwing.
			/// </summary>
			public CellRegion GetCell( ReportItem item )
			{
				foreach( CellRegion cell in this )
				{
					IComponent component = null;
					if( cell != null ) component = cell.DesignatedItem;
					if( component == null ) component = cell?.Designer?.Component;
					if( component == item ) return cell;
				}
				return null;
			}
		}

		private enum SmartPanelPage
		{
			HomePage,
			TableGroups,
			DetailGroup,
			Filters,
			ActionPage
		}
	}
}
