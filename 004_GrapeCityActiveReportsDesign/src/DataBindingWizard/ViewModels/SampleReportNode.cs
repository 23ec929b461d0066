/*
 * One level of the sample report category tree: a name, child category nodes and the report
 * descriptors filed directly under that category, all filled in by SampleReportViewModel.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class SampleReportNode
	{
		public string Name { get; }
		public IList<SampleReportNode> Children { get; } = new List<SampleReportNode>();
		public IList<SampleReportDescriptor> Descriptors { get; } = new List<SampleReportDescriptor>();

		public SampleReportNode(string name)
		{
			Name = name;
		}
	}
}
