/*
 * Provides a smart-panel page for editing a chart's list of value (Y) axes. DesignAxisCollection
 * wraps the chart's ChartValueAxes in a BindingList of DesignAxis items, and that list is the data
 * source of the axis list box. Adds and deletes on the binding list are copied into the model list
 * inside ComponentUpdate scopes. Changing the selection in the list box pushes the selected axis
 * to every wizard sub-page (title, line style, labels, gridlines, scale, other). The collection
 * toolbar drives add, delete and reordering through the editor interfaces this page implements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
    /// <summary>
    /// Acts as its own collection editor: the toolbar calls back into Delete, MoveUp, MoveDown and
    /// AddItem and listens to ItemChanged to refresh its buttons.
    /// </summary>
    internal class ChartYAxesListPage : ChartAxisPageBase, ILayoutElement, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
    {
        private readonly DesignAxisCollection _axes;
        /// <summary>
        /// Filled by Subpage while the wizard is built; every entry gets the selected axis in
        /// OnSelectedAxisChanged.
        /// </summary>
        private readonly List<ChartAxisPageBase> _subPages = new List<ChartAxisPageBase>();
        private SmartPanelControl _childPanel;
        private CollectionToolbar _collectionToolbar;
        private AssociatedControlGroup _controlGroup;
        private ListBoxEx _listAxes;

        public ChartYAxesListPage(ChartDesigner designer) : base(designer, false, "Y-Axes_Panel")
        {
            // The callback refreshes each title sub-page whenever an axis item reports a change,
            // because ResetBindings alone does not update those pages.
            _axes = new DesignAxisCollection(
                Chart,
                Properties.GetPropertyDescriptor(nameof(Chart.ChartValueAxes)),
                () => _subPages.OfType<ChartAxisTitlePage>().ForEach(p => p.UpdateUi()));
            // InitializeComponent must run first: BindListBox does nothing while _listAxes is
            // still null.
            InitializeComponent(designer);
            BindListBox();
            VisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// Runs when the page is shown and also when it is hidden, and each time it resets the
        /// selection to the first axis.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_listAxes.Items.Count > 0)
            {
                _listAxes.SelectedIndex = 0;
                OnSelectedAxisChanged();
            }
        }

        /// <summary>
        /// The height is taken from the child panel's bottom edge so the page grows to fit the
        /// wizard.
        /// </summary>
        Size ILayoutElement.GetDesiredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, _childPanel.Bottom);
        }

        /// <summary>
        /// After removing the axis at index 2, index 1 becomes selected; after removing index 0,
        /// the new first axis is selected.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
                return;

            var index = _listAxes.SelectedIndex;
            // RemoveAt raises ItemDeleted, and DesignAxisCollection then removes the model axis at
            // the same index.
            _axes.RemoveAt(_listAxes.SelectedIndex);
            _listAxes.SelectedIndex = index > 0 ? index - 1 : 0;
            OnSelectedAxisChanged();
        }

        /// <summary>
        /// Requires a selection and at least two axes, so the last remaining value axis cannot be
        /// deleted.
        /// </summary>
        public bool CanDelete => _listAxes.SelectedIndex > -1 && _axes.Count > 1;

        public ICollection GetEntries()
        {
            return _axes;
        }

        private EventHandler _itemChanged;

        public event EventHandler ItemChanged
        {
            add => _itemChanged += value;
            remove => _itemChanged -= value;
        }

        /// <summary>
        /// Reordering is a remove followed by an insert; each raises its own list event, so the
        /// model list is reordered the same way. Moving index 2 up removes it and inserts it at
        /// index 1, which then becomes selected.
        /// </summary>
        public void MoveUp()
        {
            if(!CanMoveUp)
                return;
            var index = _listAxes.SelectedIndex;
            var itemToMove = _axes[index];
            _axes.RemoveAt(index);
            _axes.Insert(index - 1, itemToMove);
            _listAxes.SelectedIndex = index - 1;
        }

        public void MoveDown()
        {
            if(!CanMoveDown)
                return;
            var index = _listAxes.SelectedIndex;
            var itemToMove = _axes[index];
            _axes.RemoveAt(index);
            _axes.Insert(index + 1,itemToMove);
            _listAxes.SelectedIndex = index + 1;
        }

        public bool CanMoveUp => _listAxes.SelectedIndex > 0;
        /// <summary>
        /// With three axes, only indexes 0 and 1 can move down.
        /// </summary>
        public bool CanMoveDown => _listAxes.SelectedIndex > -1 && _listAxes.SelectedIndex < _axes.Count - 1;
        /// <summary>
        /// Adding stops at six axes. The wizard returns to its first step, and AddNew builds the
        /// default axis in OnAddingNew and adds it, which also appends it to the model. The new
        /// last row is then selected.
        /// </summary>
        public void AddItem()
        {
            if (_axes.Count >= 6)
                return;
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            _listAxes.BeginUpdate();
            try
            {
                _axes.AddNew();
                _listAxes.SelectedIndex = _listAxes.Items.Count - 1;
            }
            finally
            {
                _listAxes.EndUpdate();
            }
        }

        /// <summary>
        /// The count includes the axis that already carries the name, so a single match still
        /// counts as unique; two axes named Y1 give false.
        /// </summary>
        public bool IsUniqueName(string name)
        {
            return _axes.Count(a => a.Name == name) < 2;
        }

        /// <summary>
        /// Enables the child panel and raises ItemChanged so the toolbar can recheck its buttons,
        /// then hands the selected axis to every sub-page.
        /// </summary>
        protected override void OnSelectedAxisChanged()
        {
            SetChildPanelEnabledState();
            OnItemChanged();
            var selectedIndex = _listAxes.SelectedIndex;
            var selectedAxis = _axes[selectedIndex];
            foreach (ChartAxisPageBase page in _subPages)
            {
                page.SelectedAxis = selectedAxis;
            }
        }

        /// <summary>
        /// The toolbar and list box share a group docked at the top, and the child panel fills the
        /// rest. WinForms docks the last-added control first, so the group is added after the panel
        /// to claim its space first. The panel stays disabled until a selection enables it.
        /// </summary>
        private void InitializeComponent(ChartDesigner designer)
        {
            _listAxes = new ListBoxEx(ServiceProvider);
            _collectionToolbar = new CollectionToolbar((INonSortableCollectionEditor)this, ServiceProvider);
            _childPanel = new SmartPanelControl(ServiceProvider);
            SuspendLayout();

            Controls.Clear();
            _listAxes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _listAxes.IntegralHeight = false;
            _listAxes.TabIndex = 0;
            _listAxes.SelectedIndexChanged += ListAxesOnSelectedIndexChanged;
            _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listAxes, ServiceProvider)
            {
                BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle,
                Dock = DockStyle.Top
            };

            _childPanel.WizardGroup = BuildChildPanel(designer);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Enabled = false;
            _childPanel.Dock = DockStyle.Fill;
            Controls.Add(_childPanel);
            Controls.Add(_controlGroup);
            ResumeLayout(false);
        }

        void ListAxesOnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedAxisChanged();
        }

        /// <summary>
        /// Both display and value use the axis Name, and binding to _axes makes the list follow
        /// adds and removals.
        /// </summary>
        private void BindListBox()
        {
            if (_listAxes == null)
                return;
            _listAxes.DisplayMember = nameof(DesignAxis.Name);
            _listAxes.ValueMember = nameof(DesignAxis.Name);
            _listAxes.DataSource = _axes;
        }

        private void OnItemChanged()
        {
            _itemChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetChildPanelEnabledState()
        {
            _childPanel.Enabled = _axes.Count > 0;
        }

        /// <summary>
        /// Registers the page for selection updates and returns it, so it can be passed inline to a
        /// WizardStep.
        /// </summary>
        private ChartAxisPageBase Subpage(ChartAxisPageBase subpage)
        {
            _subPages.Add(subpage);
            return subpage;
        }

        /// <summary>
        /// Builds seven steps in a fixed order. The line-style and labels pages share one
        /// StyleDesigner built from the chart's ValueAxis at this point. The starting step follows
        /// designer.SmartPanelTarget; any other target leaves the WizardGroup's own current step.
        /// </summary>
        private WizardGroup BuildChildPanel(ChartDesigner designer)
        {
            var wg = new WizardGroup(null, null, designer.ReportItem.Site);
            var titlePage = new WizardStep(
                wg,
                Subpage(new ChartAxisTitlePage(designer, false, this)),
                ChartAxesSmartPanel.ChartYAxisTitlePageTitle,
                ChartAxesSmartPanel.ChartYAxisTitlePageTitle,
                ChartAxesSmartPanel.Title_16);
            wg.Steps.Add(titlePage);

            var chart = designer.ReportItem;
            var style = new StyleDesigner(new DesignAxis(chart.ValueAxis.Axis, chart).Style, chart)
            {
                Site = chart.Site
            };

            var lineStylePage = new WizardStep(
                wg,
                Subpage( new ChartAxisStylePage(style, designer, false)),
                ChartAxesSmartPanel.ChartYAxisLineStylePageTitle,
                ChartAxesSmartPanel.ChartYAxisLineStylePageTitle,
                ChartAxesSmartPanel.LineStyle_16);
            wg.Steps.Add(lineStylePage);

            var labelsPage = new WizardStep(
                wg,
                Subpage(new ChartAxisLabelsPage(style, designer, false)),
                ChartAxesSmartPanel.ChartYAxisLabelsPageTitle,
                ChartAxesSmartPanel.ChartYAxisLabelsPageTitle,
                ChartAxesSmartPanel.Labels_16);

            wg.Steps.Add(labelsPage);

            wg.Steps.Add(new WizardStep(
                wg,
                Subpage(new ChartAxisMajorGridlinesPage(designer, false)),
                ChartAxesSmartPanel.ChartYAxisMajorGridLinesPageTitle,
                ChartAxesSmartPanel.ChartYAxisMajorGridLinesPageTitle,
                ChartAxesSmartPanel.Major_Gridlines_16));

            wg.Steps.Add(new WizardStep(
                wg,
                Subpage(new ChartAxisMinorGridlinesPage(designer, false)),
                ChartAxesSmartPanel.ChartYAxisMinorGridLinesPageTitle,
                ChartAxesSmartPanel.ChartYAxisMinorGridLinesPageTitle,
                ChartAxesSmartPanel.Minor_Gridlines_16));

            wg.Steps.Add(new WizardStep(
                wg,
                Subpage(new ChartAxisScalePage(designer, false)),
                ChartAxesSmartPanel.ChartYAxisScalePageTitle,
                ChartAxesSmartPanel.ChartYAxisScalePageTitle,
                ChartAxesSmartPanel.Scale_16));

            var referenceLinesPage = new WizardStep(
                wg,
                Subpage(new ChartAxisOtherPage(designer, false)),
                ChartAxesSmartPanel.ChartYAxisOtherPageTitle,
                ChartAxesSmartPanel.ChartYAxisOtherPageTitle,
                ChartAxesSmartPanel.Other_16);
            wg.Steps.Add(referenceLinesPage);

            if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYTitle)
                wg.CurrentStep = titlePage;
            else if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYLabel)
                wg.CurrentStep = labelsPage;
            else if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.AxisYLine)
                wg.CurrentStep = lineStylePage;
            else if (designer.SmartPanelTarget == ChartDesigner.SmartPanelPage.ReferenceLine)
                wg.CurrentStep = referenceLinesPage;
            return wg;
        }
    }
    /// <summary>
    /// Holds a BindingList view of the chart's value axes, filled in the same order as the model
    /// list and kept in step with it on add and delete.
    /// </summary>
    internal sealed class DesignAxisCollection : BindingList<DesignAxis>
    {
        private readonly Chart _chart;
        private readonly PropertyDescriptor _descriptor;
        /// <summary>
        /// This is the chart's own list, so changes made here change the report model directly.
        /// </summary>
        private readonly List<ValueCategoryAxis> _realCollection;
        // Accounts for updating bindings for other properties on this item
        private readonly Action _onItemChanged;

        public DesignAxisCollection(Chart chart, PropertyDescriptor descriptor, Action onItemChanged)
        {
            _chart = chart;
            _realCollection = chart.ChartValueAxes;
            _descriptor = descriptor;
            foreach (var realAxis in _realCollection)
            {
                Add(new DesignAxis(realAxis.Axis, _chart));
            }

            // The handler is attached only after the initial fill, so the Adds above are not
            // copied back into the model.
            ListChanged += OnListChanged;
            // A null callback is replaced with a no-op so OnListChanged can call it without a
            // check.
            _onItemChanged = onItemChanged ?? (() => { });
        }

        /// <summary>
        /// Adds and deletes are copied to the model at the same index, each inside a
        /// ComponentUpdate scope for the ChartValueAxes descriptor. An added item is converted to a
        /// model Axis and wrapped in a new ValueCategoryAxis. Item changes only refresh:
        /// ResetBindings raises a Reset event, which no case handles, so it does not loop back
        /// here.
        /// </summary>
        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            var type = e.ListChangedType;
            switch (type)
            {
                case ListChangedType.ItemAdded:
                    using (new ComponentUpdate(_chart, _descriptor))
                    {
                        _realCollection.Insert(e.NewIndex, new ValueCategoryAxis() { Axis = (PageReportModel.Axis)this[e.NewIndex] });
                    }
                    break;
                case ListChangedType.ItemDeleted:
                    using (new ComponentUpdate(_chart, _descriptor))
                    {
                        _realCollection.RemoveAt(e.NewIndex);
                    }
                    break;
                case ListChangedType.ItemChanged:
                    _onItemChanged();
                    ResetBindings();
                    break;
                case ListChangedType.ItemMoved:
                    break;
            }
        }

        /// <summary>
        /// Both branches build the same visible axis named by GetName with caption "Axis Y1" and so
        /// on; axes after the first also get a 0.5in offset.
        /// </summary>
        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            var name = GetName();
            Axis axis;
            if (Count == 0)
            {
                axis = new Axis();
                axis.Name = name;
                axis.Title = new ChartAxisTitle() { Caption = "Axis " + name };
                axis.Visible = true;
            }
            else
            {
                axis = new Axis();
                axis.Name = name;
                axis.Title = new ChartAxisTitle() { Caption = "Axis " + name };
                axis.Offset = new Length("0.5in");
                axis.Visible = true;
            }
            var defaultAxis = new DesignAxis(axis, _chart);
            e.NewObject = defaultAxis;
        }

        /// <summary>
        /// Returns the smallest free Y-number; with Y1 and Y3 present it returns Y2, and with an
        /// empty list it returns Y1.
        /// </summary>
        private string GetName()
        {
            int index = 1;
            while (this.Any(a => a.Name == "Y" + index.ToString()))
                ++index;
            return "Y" + index.ToString();
        }
    }
}
