/*
 * Builds the design-time collection of cell designers over a given list of table cells, setting
 * the site before Initialize runs and rejecting a null list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed class TableCellDesignCollection : DesignCollection<TableCell, TableCellDesigner>
	{
		public TableCellDesignCollection(IList<TableCell> a, ISite b)
		{
			if (a == null)
			{
				throw new ArgumentNullException("members");
			}
			base.Site = b;
			this.Initialize(a);
		}
	}
}
