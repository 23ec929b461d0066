/*
 * Wraps a sample report descriptor in a tree node whose text is the descriptor's name, and exposes
 * the descriptor through Data.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SampleReportTreeNode : TreeNode
	{
		public GrapeCity.ActiveReports.Design.DataBindingWizard.Services.SampleReportDescriptor Data { get; }

		public SampleReportTreeNode(GrapeCity.ActiveReports.Design.DataBindingWizard.Services.SampleReportDescriptor data) : base(data.Name)
		{
			this.Data = data;
		}
	}
}
