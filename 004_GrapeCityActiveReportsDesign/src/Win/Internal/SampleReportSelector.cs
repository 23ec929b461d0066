/*
 * Builds a tree of sample reports for a picker and remembers the user's choice. Each category name
 * from the provider is read as a slash-separated path whose last segment is a report id. The first
 * segment becomes a top-level node, the middle segments become nested child nodes, and the report
 * with that id is attached to the deepest node. ExecuteFinish runs the wizard's finish action only
 * once a report is selected.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
    using GrapeCity.Viewer.Common.Model;
    /// <summary>
    /// Contains sample reports data.
    /// </summary>
    internal class SampleReportSelector : ActiveModel
    {
        private SampleReportDescriptor? _selectedReport;
        private Action? _finishAction;

        /// <summary>
        /// Gets or sets the selected sample report.
        /// </summary>
        public SampleReportDescriptor? SelectedReport
        {
            get => _selectedReport;
            set
            {
                _selectedReport = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the tree structure of sample reports loaded from <see cref="ISampleReportsProvider"/>.
        /// </summary>
        public IList<SampleReportNode> SampleReportsTree { get; }

        /// <summary>
        /// Executes the finish action.
        /// </summary>
        internal void ExecuteFinish()
        {
            if (SelectedReport.HasValue && _finishAction != null)
            {
                _finishAction();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleReportSelector"/> class.
        /// </summary>
        /// <param name="reportsProvider">The sample reports provider.</param>
        /// <param name="finishAction">The finish action of the wizard contains the view model.</param>
        public SampleReportSelector(ISampleReportsProvider reportsProvider, Action? finishAction)
        {
            _finishAction = finishAction;
            SampleReportsTree = CreateSampleReportTree(reportsProvider);
        }

        private IList<SampleReportNode> CreateSampleReportTree(ISampleReportsProvider reportsProvider)
        {
            IList<SampleReportNode> result = new List<SampleReportNode>();
            // A missing provider, or a null Reports or Categories list, gives an empty tree rather
            // than an error.
            if (reportsProvider?.Reports == null || reportsProvider.Categories == null)
            {
                return result;
            }

            // adding reports into the tree
            foreach (var category in reportsProvider.Categories)
            {
                if (string.IsNullOrEmpty(category.Name))
                {
                    continue;
                }

                var segments = category.Name.Split('/');
                // Top-level nodes are matched by exact, case-sensitive name, so names starting
                // with "Finance" and "finance" give two roots; deeper levels are matched ignoring
                // case.
                var node = result.FirstOrDefault(n => n.Name == segments[0]);
                if (node == null)
                {
                    node = new SampleReportNode(segments[0]);
                    result.Add(node);
                }

                AddDescriptorToTree(segments, node, reportsProvider);
            }

            return result;
        }

        private void AddDescriptorToTree(string[] segments, SampleReportNode parentNode, ISampleReportsProvider reportsProvider, int level = 1)
        {
            // Trace for "Finance/Invoices/inv01": maxLevel is 2, so at level 1 the category is
            // "Invoices". A missing child is created, the call recurses at level 2 where no
            // category remains, and the descriptor with id "inv01" is attached to the new node.
            // For "Finance/inv01" maxLevel is 1 and the descriptor goes straight onto the root. A
            // single-segment name adds no descriptor.
            int maxLevel = segments.Length - 1;
            string? category = maxLevel > level ? segments.ElementAt(level) : null;
            if (!string.IsNullOrEmpty(category))
            {
                // category name is not empty
                var node = parentNode.Children.FirstOrDefault(n => category.Equals(n.Name, StringComparison.InvariantCultureIgnoreCase));
                // An existing child is reused and the walk continues inside it, so paths that
                // share a prefix share nodes.
                if (node != null)
                {
                    AddDescriptorToTree(segments, node, reportsProvider, level + 1);
                    return;
                }

                var newNode = new SampleReportNode(category);
                if (level == maxLevel)
                {
                    AddDescriptorToNode(newNode, reportsProvider, segments[maxLevel]);
                }
                else
                {
                    AddDescriptorToTree(segments, newNode, reportsProvider, level + 1);
                }

                // The new node is added to its parent only after its subtree has been filled.
                parentNode.Children.Add(newNode);
                return;
            }

            if (level == maxLevel)
            {
                AddDescriptorToNode(parentNode, reportsProvider, segments[maxLevel]);
            }
        }

        private void AddDescriptorToNode(SampleReportNode node, ISampleReportsProvider reportsProvider, string id)
        {
            if (node == null || reportsProvider?.Reports == null || string.IsNullOrWhiteSpace(id))
            {
                return;
            }

            // The cast to a nullable descriptor lets FirstOrDefault return null instead of a
            // default struct when no report has this id; only the first match is attached.
            SampleReportDescriptor? descriptor = reportsProvider.Reports.Where(r => r.Id == id).Select(r => (SampleReportDescriptor?)r).FirstOrDefault();
            if (descriptor.HasValue)
            {
                node.Descriptors?.Add(descriptor.Value);
            }
        }
    }
}
