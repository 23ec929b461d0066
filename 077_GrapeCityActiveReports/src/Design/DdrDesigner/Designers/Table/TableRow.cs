/*
 * Represents one table row as a selectable design-time object. It wraps a model row together with
 * its section, grouping, 1-based group number and global grid index. Its shadow properties read
 * and write the row's parent header, footer or details settings, or its table group. Initialize
 * must run first; until then the designer, table and Row are null. Row edits go through the table
 * designer's transaction calls, and height changes also resize the grid rows and update the
 * table's ComponentSize. Which shadow properties appear depends on the row's parent section and on
 * whether the report is a dashboard or FPL report.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	/// <summary>
	/// A helper class for the TableDesigner that represents a table row.
	/// </summary>
	internal sealed class TableRow : GridRowColumn, IInteractiveReportItem
	{
		private Table table = null;
		private TableDesigner _designer;
		/// <summary>
		/// Finds this row's cells, meaning the regions whose FirstRow equals this index, and builds
		/// the row's 1-based name.
		/// </summary>
		private int _globalIndex = 0; // global row index from the grid control (shared between groups)

		/// <summary>
		/// Collects the report items of regions that start on this row. Items of merged cells that
		/// begin on an earlier row are not included. Returns an empty collection when the designer
		/// is not a grid designer.
		/// </summary>
		public override ReportItemCollection GetReportItems()
		{
			var items = new ReportItemCollection();

			var inputTableDesigner = Designer as IGridDesigner;
			if( inputTableDesigner == null )
			{
				return items;
			}

			foreach( CellRegion cell in inputTableDesigner.Cells )
			{
				if( cell.FirstRow == _globalIndex && cell.Designer != null && cell.Designer.ReportItem != null )
				{
					items.Add( cell.Designer.ReportItem );
				}
			}

			return items;
		}

		/// <summary>
		/// Starts from the culture service's minimum grid cell height and raises it to the largest
		/// MinimalSize.Height among the designers of regions starting on this row. For example,
		/// with a minimum of 0.25 and cells needing 0.3 and 0.5, the result is 0.5.
		/// </summary>
		public Length GetMinHeight()
		{
			var inputTableDesigner = Designer as IGridDesigner;
			if( inputTableDesigner == null )
			{
				return Length.Zero;
			}

			var minHeight = _designer.DesignerCultureService.GridUIMinCellSize.Height;

			foreach( CellRegion cell in inputTableDesigner.Cells )
			{
				if( cell.FirstRow == _globalIndex && cell.Designer != null )
				{
					var itemMinHeight = cell.Designer.MinimalSize.Height;
					if( itemMinHeight > minHeight )
					{
						minHeight = itemMinHeight;
					}
				}
			}

			return minHeight;
		}

		public override System.Windows.Forms.Control Designer
		{
			get { return _designer; }
		}

		public Grouping Grouping { get; private set; }

		/// <summary>
		/// GroupNumber is 1-based, and 0 means the row is in no table group; for example,
		/// GroupNumber 2 maps to TableGroups[1]. An out-of-range number reads as null and makes
		/// writes do nothing.
		/// </summary>
		private TableGroup TableGroup
		{
			get
			{
				if( GroupNumber < 1 || GroupNumber - 1 >= table.TableGroups.Count ) return null;
				return table.TableGroups[ GroupNumber - 1 ];
			}
			set
			{
				if( GroupNumber < 1 || GroupNumber - 1 >= table.TableGroups.Count ) return;
				_designer.SetTableGroup( GroupNumber - 1, value );
			}
		}

		/// <summary>
		/// These three settings live on the row's parent section. Each getter returns false, and
		/// each setter does nothing, when the parent is of a different kind.
		/// </summary>
		private bool RepeatOnNewPage
		{
			get
			{
				if( Row != null && Row.Parent is HeaderFooter ) return ( (HeaderFooter)Row.Parent ).RepeatOnNewPage;
				return false;
			}
			set
			{
				if( Row != null && Row.Parent is HeaderFooter ) ( (HeaderFooter)Row.Parent ).RepeatOnNewPage = value;
			}
		}

		private bool KeepTogether
		{
			get
			{
				if( Row != null && Row.Parent is Details ) return ( (Details)Row.Parent ).KeepTogether;
				return false;
			}
			set
			{
				if( Row != null && Row.Parent is Details ) ( (Details)Row.Parent ).KeepTogether = value;
			}
		}

		private bool PrintAtBottom
		{
			get
			{
				if( Row != null && Row.Parent is Footer ) return ( (Footer)Row.Parent ).PrintAtBottom;
				return false;
			}
			set
			{
				if( Row != null && Row.Parent is Footer ) ( (Footer)Row.Parent ).PrintAtBottom = value;
			}
		}

		/// <summary>
		/// Grouping, plus TableGroup for non-detail groups, appears whenever the row has a
		/// grouping. RepeatOnNewPage appears for header and footer rows outside dashboards, and
		/// KeepTogether for detail rows in reports that are neither FPL nor dashboard.
		/// </summary>
		protected override void AddShadowProxies()
		{
			var report = ( (PageReport)_designer.Host.GetService( typeof( PageReport ) ) ).Report;
			var isDashboardReport = DesignerHelpers.IsDashboardReport( report );
			var isFplReport = DesignerHelpers.IsFplReport( report );

			if( Grouping != null )
			{
				// Detail and table-group groupings share the Grouping property but use different
				// resource text; only table groups get the extra TableGroup property.
				var isDetailsGrouping = table.Details != null && Grouping == table.Details.Grouping;
				var descriptionResourceId = isDetailsGrouping ? "PropertyGrouping" : "PropertyGroupingSorting";
				var descriptionHintResourceId = isDetailsGrouping ? "PropertyGroupingDescription" : "PropertyGroupingSortingDescription";
				if( !isDetailsGrouping )
				{
					ShadowProperties[ "TableGroup" ] = new ShadowProperty(
						TypeDescriptor.CreateProperty( typeof( TableRow ), "TableGroup", typeof( TableGroup ),
							Categories.Data, new BrowsableAttribute( false ),
							new DescriptionAttribute( CommonResources.PropertyTableGroup ) ),
						CommonResources.PropertyTableGroupDescription,
						false );
				}
				ShadowProperties[ "Grouping" ] = new ShadowProperty(
					TypeDescriptor.CreateProperty( typeof( TableRow ), "Grouping", typeof( Grouping ),
						Categories.Data, new BrowsableAttribute( false ),
						new DescriptionAttribute( Resources.Ddr.Resources.ResourceManager.GetString( descriptionHintResourceId ) ) ),
					Resources.Ddr.Resources.ResourceManager.GetString( descriptionResourceId ),
					false );
			}

			if( Row?.Parent is HeaderFooter && !isDashboardReport )
			{
				ShadowProperties[ "RepeatOnNewPage" ] = new ShadowProperty(
					TypeDescriptor.CreateProperty( typeof( TableRow ), "RepeatOnNewPage", typeof( bool ),
						Categories.Layout, new DescriptionAttribute( CommonResources.PropertyRepeatOnNewPageDescription ) ),
					CommonResources.PropertyRepeatOnNewPage,
					false );
			}

			if( Row?.Parent is Details && !isFplReport && !isDashboardReport )
			{
				ShadowProperties[ "KeepTogether" ] = new ShadowProperty(
					TypeDescriptor.CreateProperty( typeof( TableRow ), "KeepTogether", typeof( bool ),
						Categories.Layout, new DescriptionAttribute( CommonResources.PropertyKeepTogetherDescription ) ),
					CommonResources.PropertyKeepTogether,
					false );
			}

			// The footer's own parent must be a TableGroup, so the table-level footer never gets
			// PrintAtBottom, and only FPL reports show it.
			if( ( Row?.Parent is Footer && Row.Parent.Parent is TableGroup ) && isFplReport )
			{
				ShadowProperties[ "PrintAtBottom" ] = new ShadowProperty(
					TypeDescriptor.CreateProperty( typeof( TableRow ), "PrintAtBottom", typeof( bool ),
						Categories.Layout, new DescriptionAttribute( CommonResources.PropertyPrintAtBottomDescription ) ),
					CommonResources.PropertyPrintAtBottom,
					false );
			}
		}

		public override ReportItem Parent
		{
			get { return table; }
		}

		/// <summary>
		/// Builds a 1-based display name; for example, global index 0 gives "TableRow1".
		/// </summary>
		public override string GetComponentName()
		{
			return "TableRow" + ( _globalIndex + 1 );
		}

		public override string GetClassName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Only Visibility is served by the model row itself. Every other descriptor, and a null
		/// one, is resolved on this wrapper.
		/// </summary>
		public override object GetPropertyOwner( PropertyDescriptor descriptor )
		{
			if( descriptor == null || descriptor.Name != "Visibility" ) return this;
			return Row;
		}

		public TableSection TableSection { get; private set; }
		public int GroupNumber { get; private set; }
		public GrapeCity.ActiveReports.PageReportModel.TableRow Row { get; private set; }

		/// <summary>
		/// Does nothing when the designer or row is null, which leaves the object uninitialized.
		/// The base Initialize call comes last, after every field it might use has been set.
		/// </summary>
		public void Initialize( TableDesigner designer, GrapeCity.ActiveReports.PageReportModel.TableRow row, TableSection tableSection, Grouping grouping, int groupNumber, int globalIndex )
		{
			if( designer == null || row == null ) return;

			_designer = designer;
			table = designer.ReportItem;
			Row = row;
			TableSection = tableSection;
			_globalIndex = globalIndex;
			Grouping = grouping;
			GroupNumber = groupNumber;
			ActionLists.Add( new StyleActionList( this ) );
			Initialize();
		}

		/// <summary>
		/// Sets the model height directly, without the transaction, minimum-height limit or grid
		/// resize that the Height setter applies.
		/// </summary>
		public void SetHeight( Length height )
		{
			if( Row == null ) return;
			Row.Height = height;
		}

		public TableRow()
		{
		}

		#region Other properietes

		/// <summary>
		/// Gets or sets the height of the TableRow
		/// </summary>
		[ ShadowPropertyAttribute( "PropertyRowHeight", "PropertyRowHeightDescription" ) ]
		[
		Category( "Layout" )
		]
		public Length Height
		{
			get
			{
				if( Row == null ) return new Length();
				return Row.Height;
			}
			set
			{
				// An equal value returns early, so no transaction is opened for it.
				if( Row == null || Row.Height == value ) return;
				var inputTableDesigner = Designer as IGridDesigner;
				if( inputTableDesigner == null ) return;

				_designer.StartTableTransaction();
				try
				{
					// Applied as a delta on this row's grid index, with GetMinHeight as the
					// minimum; for example, going from 0.5 to 0.3 passes -0.2. The grid is then
					// refit, and ComponentSize takes the designer's width and the grid's new
					// height.
					inputTableDesigner.IncreaseRowsHeight( new[] { _globalIndex }, value - Row.Height, GetMinHeight() );
					GridController.AdjustGridSizeForRows( _designer );
					_designer.SetShadowProperty( "ComponentSize", new DesignSize( _designer.ComponentWidth, inputTableDesigner.GridUI.OriginalHeight ) );
				}
				finally
				{
					// Runs even if resizing throws, so the table transaction is always closed.
					_designer.EndTransaction();
				}
			}
		}

		[ ShadowPropertyAttribute( "PropertyVisibility", "PropertyVisibilityDescription" ) ]
		[ Category( "Appearance" ) ]
		[ DisplayName( "Visibility" ) ]
		public DesignVisibility ComponentVisibility
		{
			get
			{
				// Returns a new DesignVisibility built from the row's fields. Changing the
				// returned object does not touch the row; assign a whole value to edit it.
				return new DesignVisibility( Row.Visibility.Hidden, Row.Visibility.ToggleItem );
			}
			set
			{
				// Both visibility fields are written inside one table transaction.
				_designer.StartTableTransaction();
				Row.Visibility.Hidden = value.Hidden;
				Row.Visibility.ToggleItem = value.ToggleItem;
				_designer.EndTransaction();
			}
		}

		[ShadowPropertyAttribute( "PropertyAction", "PropertyActionDescription" )]
		[ TypeConverter( typeof( ActionRootConverter ) ), Editor( typeof( ReportItemChildEditor<TableRow> ), typeof( UITypeEditor ) ) ]
		public GrapeCity.ActiveReports.PageReportModel.Action Action
		{
			get { return Row.Action; }
			set
			{
				_designer.StartTableTransaction();
				Row.Action = value;
				_designer.EndTransaction();
			}
		}

		#endregion //Other properietes
	}
}
