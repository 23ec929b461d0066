/*
 * Tree node for a field list: display name, bound data field, node kind and child nodes.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class FieldNode
	{
		public string Name { get; set; }
		public string DataField { get; set; }
		public FieldInfoType Type { get; set; }
		public List<FieldNode> Children { get; } = new List<FieldNode>();
	}
}
