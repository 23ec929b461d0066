/*
 * Turns the sample reports provider's categories into a tree that users can browse. Each category
 * name is a slash-separated path: its leading segments become nested nodes and its last segment is
 * the id of a report, which is attached to the deepest node. The tree is built once in the
 * constructor. ExecuteFinish runs the finish callback only while a report is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SampleReportsViewModel : ActiveModel
    {
        private SampleReportDescriptor? _selectedReport;
        private Action _finishAction;

        public SampleReportDescriptor? SelectedReport
        {
            get { return _selectedReport; }
            set
            {
                _selectedReport = value;
                RaisePropertyChanged(nameof(SelectedReport));
            }
        }

        public IList<SampleReportNode2> SampleReportsTree { get; }

        internal void ExecuteFinish()
        {
            if (SelectedReport.HasValue)
            {
                _finishAction?.Invoke();
            }
        }

        public SampleReportsViewModel(ISampleReportsProvider sampleReportsProvider, Action finishAction)
        {
            _finishAction = finishAction;
            SampleReportsTree = CreateSampleReportTree(sampleReportsProvider);
        }

        private IList<SampleReportNode2> CreateSampleReportTree(ISampleReportsProvider sampleReportsProvider)
        {
            IList<SampleReportNode2> tree = new List<SampleReportNode2>();

            // A null provider, or null report or category lists, gives an empty tree. Categories
            // with null or empty names are skipped.
            if (sampleReportsProvider?.Reports == null || sampleReportsProvider?.Categories == null)
                return tree;

            foreach (var category in sampleReportsProvider.Categories)
            {
                if (!string.IsNullOrEmpty(category.Name))
                {
                    var segments = category.Name.Split('/');
                    // Top-level nodes are matched by exact, case-sensitive name, while deeper
                    // nodes are matched ignoring case.
                    var node = tree.FirstOrDefault(e => e.Name == segments[0]);
                    if (node == null)
                    {
                        node = new SampleReportNode2(segments[0]);
                        tree.Add(node);
                    }

                    AddDescriptorToTree(segments, node, sampleReportsProvider);
                }
            }

            return tree;
        }

        /// <summary>
        /// Trace for "Charts/Bar/rep1": maxIndex is 2, so at index 1 the segment "Bar" is found or
        /// created, and the call recurses with index 2. There no segment is left to expose, and
        /// index equals maxIndex, so report rep1 is attached to Bar. "Charts/rep1" attaches rep1
        /// directly to Charts. A single segment adds no report, and an empty middle segment stops
        /// the walk.
        /// </summary>
        private void AddDescriptorToTree(string[] categorySegments, SampleReportNode2 node, ISampleReportsProvider sampleReportsProvider, int segmentToExposeIndex = 1)
        {
            var maxIndex = categorySegments.Length - 1;
            var category = maxIndex > segmentToExposeIndex ? categorySegments.ElementAt(segmentToExposeIndex) : null;

            if (!string.IsNullOrEmpty(category))
            {
                var subnode = node.Children.FirstOrDefault(e => category.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase)); 
                if (subnode != null)
                {
                    AddDescriptorToTree(categorySegments, subnode, sampleReportsProvider, segmentToExposeIndex + 1);
                }
                else
                {
                    subnode = new SampleReportNode2(category);
                    if (segmentToExposeIndex == maxIndex)
                    {
                        AddDescriptorToNode(subnode, sampleReportsProvider, categorySegments[maxIndex]);
                    }
                    else
                    {
                        AddDescriptorToTree(categorySegments, subnode, sampleReportsProvider, segmentToExposeIndex + 1);
                    }
                    node.Children.Add(subnode);
                }
            }
            else
            {
                // Reached when no further category segment exists. The report is attached only if
                // the last segment is the one being exposed.
                if (segmentToExposeIndex == maxIndex)
                    AddDescriptorToNode(node, sampleReportsProvider, categorySegments[maxIndex]);
            }
        }

        private void AddDescriptorToNode(SampleReportNode2 node, ISampleReportsProvider sampleReportsProvider, string reportId)
        {
            var id = reportId;
            if (node == null || sampleReportsProvider?.Reports == null || string.IsNullOrWhiteSpace(id))
                return;
            // Takes the first report whose Id matches. An unknown id adds nothing to the node.
            SampleReportDescriptor? descriptor = sampleReportsProvider.Reports.Where(d => d.Id == id).Select(d => (SampleReportDescriptor?)d).FirstOrDefault();
            if (descriptor.HasValue)
                node.Descriptors?.Add(descriptor.Value);
        }
    }
}
