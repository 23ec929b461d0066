/*
 * Node in a tree of sample reports: it has a fixed name plus a descriptor list and a child list,
 * both created empty and filled by the caller.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SampleReportNode
	{
		public string Name { get; }
		public IList<SampleReportDescriptor> Descriptors { get; } = new List<SampleReportDescriptor>();
		public IList<SampleReportNode> Children { get; } = new List<SampleReportNode>();

		public SampleReportNode(string name)
		{
			Name = name;
		}
	}
}
