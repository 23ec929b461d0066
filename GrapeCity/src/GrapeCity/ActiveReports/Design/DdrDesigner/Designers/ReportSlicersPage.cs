/*
 * Lists the report's slicers beside a toolbar for changing the collection, and shows a tabbed
 * editor for the selected slicer. A SortableCollectionViewModel wraps the designer's slicer
 * collection and is bound to the list box. Whenever its SelectedItem changes, UpdateEditor passes
 * the slicer to the general page and its DefaultValue to the default values page. The general
 * page's EnableDisable callback is wired to the smart panel, so an invalid name locks the other
 * tab.
 */
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class ReportSlicersPage : ReportPageBase
    {
        private readonly ReportDesigner _root;
        private readonly SmartPanelControl _child;
        private readonly ListBoxEx _list;
        private ReportSlicerGeneralPage _generalPage;
        private DefaultValuesPage _defaultValuesPage;
        private readonly DesignReportSlicersCollection _collection;
        private readonly SortableCollectionViewModel<ReportSlicer, DesignReportSlicer> _viewModel;

        public ReportSlicersPage(ReportDesigner parent, ReportSlicer selectedSlicer)
            : base(parent, true)
        {
            _root = parent;
            _collection = parent.DesignerProperties.ReportSlicers;

            // This must run before SelectedItem is set below, because building the editor creates
            // _generalPage and _defaultValuesPage, which the PropertyChanged handler uses.
            _child = CreateItemEditor();

            _viewModel = new SortableCollectionViewModel<ReportSlicer, DesignReportSlicer>(_collection);
            _viewModel.PropertyChanged +=
                (s, a) =>
                {
                    if (a.PropertyName == nameof(_viewModel.SelectedItem))
                    {
                        UpdateEditor(_viewModel.SelectedItem);
                    }
                };

            // Matches by object identity on the wrapped component. FirstOrDefault gives null when
            // nothing matches or the collection is empty, and the panel, created disabled, then
            // stays disabled.
            _viewModel.SelectedItem = selectedSlicer != null
                ? _collection.FirstOrDefault(p => ReferenceEquals(p.Component, selectedSlicer))
                : _collection.FirstOrDefault();

            var collectionToolbar = new CollectionToolbar(_viewModel, ServiceProvider);

            _list = new ListBoxEx(ServiceProvider, null);
            _list.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _list.DisplayMember = nameof(DesignReportSlicer.Name);
            _list.ValueMember = nameof(DesignReportSlicer.Name);

            _viewModel.BindToListBox(_list);

            AssociatedControlGroup group = new AssociatedControlGroup(collectionToolbar, _list, ServiceProvider);

            SuspendLayout();

            Controls.Add(group);
            Controls.Add(_child);

            ResumeLayout();
        }

        private void UpdateEditor(DesignReportSlicer selectedSlicer)
        {
            // With no selection the whole panel is disabled, and both pages receive null to clear
            // their bindings.
            _child.Enabled = selectedSlicer != null;
            _generalPage.SetSlicer(selectedSlicer);
            _defaultValuesPage.SetComponent(selectedSlicer?.DefaultValue);
        }

        private SmartPanelControl CreateItemEditor()
        {
            var smartPanel = new SmartPanelControl(ServiceProvider)
            {
                WizardGroup = BuildReportSlicerChildSmartPanel(_root),
                Style = SmartPanelStyle.DocumentView,
                Enabled = false,
                Height = 500,
                AutoSize = true
            };

            // BoundsSpecified.Height makes this call change only the height, leaving location and
            // width as they are.
            smartPanel.SetBounds(0, 0, 0, 500, BoundsSpecified.Height);

            return smartPanel;
        }

        private WizardGroup BuildReportSlicerChildSmartPanel(ReportDesigner root)
        {
            WizardGroup group = new WizardGroup(null, null, root.Component.Site);
            // The assignments inside these constructor arguments are what set _generalPage and
            // _defaultValuesPage.
            group.Steps.Add(new WizardStep(group, _generalPage = new ReportSlicerGeneralPage(root), ReportSmartPanel.ReportSmartPanelSlicersGeneralPageTitle, ReportSmartPanel.General_16));
            group.Steps.Add(new WizardStep(group, _defaultValuesPage = new DefaultValuesPage(root), ReportSmartPanel.ReportSmartPanelSlicersDefaultValuesPageTitle, global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelSlicersIconSmall));

            // The lambda reads _child when it is invoked, not now. _child is still unassigned at
            // this point, because this method runs inside CreateItemEditor before its result is
            // stored.
            _generalPage.EnableDisable += b => _child.SetStateOfNonactiveTabs(b);

            return group;
        }
    }
}
