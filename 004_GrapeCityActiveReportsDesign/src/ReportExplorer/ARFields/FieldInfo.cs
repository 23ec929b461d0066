/*
 * Holds one field node: its display name, bound data field, type, and a child list that is never
 * null.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
  internal class FieldInfo
  {
    public string Name { get; set; }

    public string DataField { get; set; }

    public List<FieldInfo> Children { get; } = new List<FieldInfo>();

    public FieldInfoType Type { get; set; }
  }
}
