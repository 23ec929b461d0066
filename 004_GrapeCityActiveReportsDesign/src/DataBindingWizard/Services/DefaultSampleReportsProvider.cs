/*
 * Supplies the wizard's list of sample reports and list of categories, and opens a report file as
 * an in-memory stream. Each list is read from descriptor files under the root directory the first
 * time its getter runs, then cached in a field, so later reads do not touch the disk. If loading
 * throws for any reason, the field is set to an empty list instead. A missing or malformed
 * descriptor file therefore shows up as no entries, and loading is not retried.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Представляет провайдера файлов образцов отчетов.
    /// </summary>
    public sealed class DefaultSampleReportsProvider : ISampleReportsProvider
    {
        private readonly string _reportsRootDirectory;

        private IEnumerable<SampleReportDescriptor> _sampleReportsDescriptors;
        private IEnumerable<CategoryDescriptor> _categoriesDescriptors;

        public IEnumerable<SampleReportDescriptor> Reports
        {
            get
            {
                if (_sampleReportsDescriptors == null)
                {
                    InitializeReportDescriptors();
                }

                return _sampleReportsDescriptors;
            }
        }

        public IEnumerable<CategoryDescriptor> Categories
        {
            get
            {
                if (_categoriesDescriptors == null)
                {
                    InitializeReportCategories();
                }

                return _categoriesDescriptors;
            }
        }

        public DefaultSampleReportsProvider(string reportsRootDirectory)
        {
            // Null, empty and whitespace-only roots are rejected here, and the field is readonly,
            // so both lazy loaders get a non-blank path.
            if (string.IsNullOrWhiteSpace(reportsRootDirectory))
            {
                throw new System.ArgumentException(nameof(reportsRootDirectory));
            }

            _reportsRootDirectory = reportsRootDirectory;
        }

        public Stream GetReportStream(SampleReportDescriptor reportDescriptor)
        {
            // The whole file is copied into memory and the file stream is closed before returning,
            // so the caller gets a stream that holds no file handle. Position is reset to 0 so
            // reading starts at the first byte rather than at the end of the copy.
            var outputStream = new MemoryStream();
            using (var fs = File.OpenRead(reportDescriptor.Path))
            {
                fs.CopyTo(outputStream);
            }

            outputStream.Position = 0;

            return outputStream;
        }

        private void InitializeReportDescriptors()
        {
            try
            {
                _sampleReportsDescriptors = SampleReportDescriptorDeserializer.Deserialize(_reportsRootDirectory ?? string.Empty);
            }
            catch
            {
                _sampleReportsDescriptors = new List<SampleReportDescriptor>();
            }
        }

        private void InitializeReportCategories()
        {
            try
            {
                _categoriesDescriptors = SampleReportCategoryDescriptorDeserializer.Deserialize(_reportsRootDirectory ?? string.Empty);
            }
            catch
            {
                _categoriesDescriptors = new List<CategoryDescriptor>();
            }
        }
    }
}
