/*
 * A tree node whose text is the sample report descriptor's Name and which keeps the descriptor
 * itself in Data.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class SampleReportTreeNode : TreeNode
    {
        public SampleReportDescriptor Data { get; }

        public SampleReportTreeNode(SampleReportDescriptor data) : base(data.Name)
        {
            Data = data;
        }
    }
}
