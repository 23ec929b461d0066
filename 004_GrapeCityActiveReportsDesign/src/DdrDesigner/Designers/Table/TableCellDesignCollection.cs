/*
 * Design-time collection typed over TableCell and TableCellDesigner; its constructor rejects a
 * null member list, stores the site, then passes the members to Initialize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
  internal sealed class TableCellDesignCollection : DesignCollection<TableCell, TableCellDesigner>
  {
    public TableCellDesignCollection(IList<TableCell> members, ISite site)
    {
      if (members == null)
      {
        throw new ArgumentNullException("members");
      }
      Site = site;
      Initialize(members);
    }
  }
}
