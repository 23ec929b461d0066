/*
 * Builds a category tree of sample reports for a picker and runs a finish callback once a report
 * is selected. Each provider category name is a '/'-separated path whose last segment is a report
 * Id. The leading segments become nested SampleReportNode levels, and the descriptor with that Id
 * is attached to the deepest node. The tree is built once in the constructor from the provider's
 * Categories and Reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class SampleReportViewModel : ActiveModel
    {
		private SampleReportDescriptor? _selectedReport;
		private Action _finishAction;

		public SampleReportDescriptor? SelectedReport
		{
			get => _selectedReport;
			set
			{
				_selectedReport = value;
				RaisePropertyChanged(nameof(SelectedReport));
			}
		}

		internal void ExecuteFinish()
		{
			// The callback runs only when a report is selected and a callback was given; otherwise
			// the call does nothing.
			if(SelectedReport.HasValue && _finishAction != null)
			{
				_finishAction.Invoke();
			}
		}

		public IList<SampleReportNode> SampleReportsTree { get; }

		public SampleReportViewModel(ISampleReportsProvider reportsProvider, Action finishAction)
		{
			_finishAction = finishAction;
			SampleReportsTree = CreateSampleReportTree(reportsProvider);
		}

		private IList<SampleReportNode> CreateSampleReportTree(ISampleReportsProvider reportsProvider)
		{
			var rootNodes = new List<SampleReportNode>();

			// A missing provider, report list or category list yields an empty tree.
			if (reportsProvider?.Reports == null || reportsProvider?.Categories == null)
				return rootNodes;

			foreach (var category in reportsProvider.Categories)
			{
				if (string.IsNullOrEmpty(category.Name))
					continue;

				// For example "Finance/Invoices/inv1" gives root "Finance", child "Invoices" and
				// report Id "inv1"; "Finance/inv1" puts inv1 straight under the root.
				var segments = category.Name.Split('/');
				// Roots are matched with case-sensitive equality, whereas child nodes below are
				// matched ignoring case.
				var rootNode = rootNodes.FirstOrDefault(n => n.Name == segments[0]);
				if (rootNode == null)
				{
					rootNode = new SampleReportNode(segments[0]);
					rootNodes.Add(rootNode);
				}

				AddDescriptorToTree(segments, rootNode, reportsProvider);
			}

			return rootNodes;
		}

		private void AddDescriptorToTree(string[] segments, SampleReportNode parentNode, ISampleReportsProvider reportsProvider, int level = 1)
		{
			// level is the index of the segment to place under parentNode; starting at 1 skips the
			// root. A one-segment name gives lastLevel 0, so nothing is added and its root stays
			// without descriptors.
			var lastLevel = segments.Length - 1;
			// Segments before the last are categories; the last segment is never a category
			// because it is the report Id.
			var category = lastLevel > level ? segments.ElementAt(level) : null;
			if (!string.IsNullOrEmpty(category))
			{
				var node = parentNode.Children.FirstOrDefault(n => category.Equals(n.Name, StringComparison.InvariantCultureIgnoreCase));
				if (node != null)
				{
					// An existing child with this name is reused, so categories sharing a prefix
					// merge into one branch.
					AddDescriptorToTree(segments, node, reportsProvider, level + 1);
				}
				else
				{
					var newNode = new SampleReportNode(category);
					if (level == lastLevel)
					{
						AddDescriptorToNode(newNode, reportsProvider, segments[lastLevel]);
					}
					else
					{
						AddDescriptorToTree(segments, newNode, reportsProvider, level + 1);
					}

					// The new node is attached only after its subtree has been filled.
					parentNode.Children.Add(newNode);
				}
			}
			else if (level == lastLevel)
			{
				// Reached once every category segment is placed, so the Id lands on the deepest
				// node.
				AddDescriptorToNode(parentNode, reportsProvider, segments[lastLevel]);
			}
		}

		private void AddDescriptorToNode(SampleReportNode node, ISampleReportsProvider reportsProvider, string id)
		{
			if (node == null || reportsProvider?.Reports == null || string.IsNullOrWhiteSpace(id))
				return;
			
			// Takes the first report whose Id matches exactly; the nullable cast makes an unknown
			// Id give null instead of a default struct.
			SampleReportDescriptor? descriptor = reportsProvider.Reports.Where(r => r.Id == id).Select(r => (SampleReportDescriptor?)r).FirstOrDefault();
			
			if(descriptor.HasValue) node.Descriptors?.Add(descriptor.Value);
		}
	}
}
