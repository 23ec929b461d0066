using System;
using System.ComponentModel.Design;
using System.IO;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    /// <summary>
    /// Records selected Sample report name via <see cref="ISampleReportsProvider.GetReportStream"/> call.
    /// Report name is recorded in <see cref="ChosenSampleBaseName"/> property.
    /// Sample report provider is wrapped with provider which will record report name
    /// when user finishes sample report selection and wizard queries sample report stream.
    /// It's required to propagate chosen sample report name to new report file name, otherwise it remains selected Data Source name.
    /// </summary>
    internal sealed class RecordingServiceContainer : ServiceContainer
    {
        /// <summary>
        /// Both stay empty until the wrapped provider's GetReportStream is called, and the last
        /// request wins. ChosenSampleBaseName prefers the name and falls back to the file name of
        /// the path. Either can yield null.
        /// </summary>
        private string _chosenSampleName = "";
        private string _chosenSamplePath = "";

        /// <summary>
        /// Gets valid file name matching selected sample report.
        /// </summary>
        internal string ChosenSampleBaseName => !string.IsNullOrEmpty(_chosenSampleName) ?
            GetSampleBaseName(_chosenSampleName) : GetSampleBaseNameFromFilePath(_chosenSamplePath);

        public override void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            // Only the sample provider is wrapped and every other service passes through. A null
            // instance, or one that is not a provider, is registered as given.
            if (serviceType == typeof(ISampleReportsProvider))
            {
                var originalProvider = serviceInstance as ISampleReportsProvider;

                if (originalProvider != null)
                {
                    serviceInstance = new RecordingSampleReportsProvider(originalProvider,
                        desc =>
                        {
                            _chosenSampleName = desc.Name;
                            _chosenSamplePath = desc.Path;
                        });
                }
            }

            base.AddService(serviceType, serviceInstance, promote);
        }

        private sealed class RecordingSampleReportsProvider : ISampleReportsProvider
        {
            private readonly ISampleReportsProvider _inner;
            private readonly Action<SampleReportDescriptor> _onReportRequested;

            internal RecordingSampleReportsProvider(ISampleReportsProvider inner, Action<SampleReportDescriptor> onReportRequested)
            {
                _inner = inner;
                _onReportRequested = onReportRequested;
            }

            public IEnumerable<SampleReportDescriptor> Reports => _inner.Reports;
            public IEnumerable<CategoryDescriptor> Categories => _inner.Categories;

            public Stream GetReportStream(SampleReportDescriptor reportDescriptor)
            {
                // Recorded before the inner call, so the choice is kept even if opening the stream
                // fails.
                _onReportRequested(reportDescriptor);
                return _inner.GetReportStream(reportDescriptor);
            }
        }

        /// <summary>
        /// Returns null for null or empty input, or when MakeValidName leaves nothing but
        /// whitespace.
        /// </summary>
        internal static string GetSampleBaseName(string sampleName)
        {
            if (string.IsNullOrEmpty(sampleName))
            {
                return null;
            }

            var baseName = WizardHelper.MakeValidName(sampleName);

            if (!string.IsNullOrWhiteSpace(baseName))
            {
                return baseName;
            }

            return null;
        }

        internal static string GetSampleBaseNameFromFilePath(string samplePath)
        {
            if (string.IsNullOrEmpty(samplePath))
            {
                return null;
            }

            // For example, a path ending in "Invoice.rdlx" becomes "Invoice" before validation.
            return GetSampleBaseName(Path.GetFileNameWithoutExtension(samplePath));
        }
    }
}
