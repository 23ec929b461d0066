/*
 * Source of sample reports: it lists report descriptors and categories and opens a stream for a
 * given descriptor.
 */
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    public interface ISampleReportsProvider
    {
        IEnumerable<SampleReportDescriptor> Reports { get; }

        Stream GetReportStream(SampleReportDescriptor reportDescriptor);

        IEnumerable<CategoryDescriptor> Categories { get; }
    }
}
