/*
 * Holds the table's extra design-time properties. It keeps the table and its site, plus an
 * initially empty collection of cell designers named Cells and tied to that site. It registers
 * Cells as a hidden property. For reports that are not dashboards, it also registers
 * MaxDetailsPerPage under Layout with a positive-integer expression converter. TableCells in the
 * table designer fills Cells as it builds the grid's regions.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	#region Internal Designer

	/// <summary>
	/// Internal designer for the table designer shadow properties.
	/// </summary>
	internal sealed class TableInternalDesigner : ItemDesignerBase, IItemDesigner< Table >, IComponentInternal
	{
		public PropertyDescriptor CellsProperty;

		public TableInternalDesigner( Table component )
		{
			if( component == null ) throw new ArgumentNullException( "table" );

			Component = component;
            // Site is set before Cells is built. The ItemSite receives a lambda, so it reads the
            // Site property each time it is used instead of keeping today's value.
            Site = component.Site;
            Cells = new TableCellDesignCollection( new List< TableCell >(), new ItemSite( () => Site, component, "Cells" ) );
			CellsProperty = AddProperty<TableInternalDesigner>( this, x => x.Cells, new Attribute[] { BrowsableAttribute.No } );

            // Dashboard reports do not get MaxDetailsPerPage in their property list.
            if( !DesignerHelpers.IsDashboardReport( Component ) )
			{
				AddProperty< Table >( component, x => x.MaxDetailsPerPage, Categories.Layout, new TypeConverterAttribute( typeof( PositiveIntegerExpressionTypeConverter ) ) );
			}
		}

		public Table Component { get; private set; }
		public TableCellDesignCollection Cells { get; private set; }
	}

	#endregion
}
