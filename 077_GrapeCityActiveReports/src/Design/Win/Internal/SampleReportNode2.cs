/*
 * Named tree node for the sample report browser, holding the report descriptors at its level and
 * its child nodes, both starting empty.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SampleReportNode2
    {
        public string Name { get; }
        public IList<SampleReportDescriptor> Descriptors { get; } = new List<SampleReportDescriptor>();
        public IList<SampleReportNode2> Children { get; } = new List<SampleReportNode2>();
        public SampleReportNode2(string name) => Name = name;
    }
}
