/*
 * Describes sample reports and their categories for the data-binding wizard and supplies them from
 * a root directory. DefaultSampleReportsProvider loads each list through its XML deserializer on
 * the first read of Reports or Categories and keeps the result; if loading throws, an empty list
 * is kept instead, so the property never returns null and the load is not retried. Report content
 * is read separately by path through GetReportStream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    public struct CategoryDescriptor
    {
        public CategoryDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public const char CategorySeparator = '/';
    }

    /// <summary>
    /// Immutable: every property is get-only and set once by the constructor.
    /// </summary>
    public struct SampleReportDescriptor
    {
        public string Path { get; }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public string ThumbnailPath { get; }

        public SampleReportDescriptor(string path, string name, string description, string id, string thumbnailPath)
        {
            Path = path;
            Name = name;
            Description = description;
            Id = id;
            ThumbnailPath = thumbnailPath;
        }
    }

    public sealed class DefaultSampleReportsProvider : ISampleReportsProvider
    {
        private readonly string _reportsRootDirectory;

        /// <summary>
        /// Null until Reports is first read; afterwards the loaded sequence or an empty list.
        /// </summary>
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
            if (string.IsNullOrWhiteSpace(reportsRootDirectory))
            {
                throw new ArgumentException(nameof(reportsRootDirectory));
            }

            _reportsRootDirectory = reportsRootDirectory;
        }

        /// <summary>
        /// Copies the whole report file into a new MemoryStream and closes the file before
        /// returning, so the caller owns only the returned stream; the position is rewound to 0 so
        /// reading starts at the beginning. A missing file throws.
        /// </summary>
        public Stream GetReportStream(SampleReportDescriptor reportDescriptor)
        {
            var stream = new MemoryStream();
            using (var fileStream = File.OpenRead(reportDescriptor.Path))
            {
                fileStream.CopyTo(stream);
            }

            stream.Position = 0;
            return stream;
        }

        private void InitializeReportDescriptors()
        {
            try
            {
                _sampleReportsDescriptors = SampleReportDescriptorDeserializer.Deserialize(_reportsRootDirectory ?? string.Empty);
            }
            catch
            {
                // Any exception from opening or parsing the descriptor file leaves an empty list,
                // so a missing file shows no samples instead of failing.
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
                // Same fallback for categories: a missing or malformed file yields no categories.
                _categoriesDescriptors = new List<CategoryDescriptor>();
            }
        }
    }
}
