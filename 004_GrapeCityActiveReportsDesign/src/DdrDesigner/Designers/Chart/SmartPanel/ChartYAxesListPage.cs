/*
 * Lets the user manage a chart's list of value (Y) axes in a designer smart panel: a list box
 * shows the axes by name, and a wizard panel of sub-pages edits whichever axis is selected. The
 * axes live in a DesignAxisCollection bound to the chart's "ChartValueAxes" property, and the list
 * box is data-bound to that collection. Each selection change passes the selected axis to every
 * registered sub-page and raises ItemChanged. Delete, move and add operations change the
 * collection and then set the list's selection so that it follows the affected axis.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using SR = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    ///  表示Active举报文义报表项目向导的Y轴页面。
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    internal partial class ChartYAxesListPage : ChartAxisPageBase,
        GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ILayoutElement,
        ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
    {
        /// <summary>
        /// 使用默认的初始化设置来初始化<see cref="ChartYAxesListPage">ChartYAxesListPage</see>类的新实例。
        /// </summary>
        /// <param name="designer">图表项目设计器。</param>
        public ChartYAxesListPage(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.ChartDesigner designer) : base(designer, false, "Y-Axes_Panel")
        {
            // _subPages and _axes are created before InitializeComponent. Subpage adds to
            // _subPages, and the list binding reads _axes. The callback passed to the collection
            // refreshes every title sub-page whenever the collection invokes it.
            _subPages = new System.Collections.Generic.List<ChartAxisPageBase>();
            _axes = new SmartPanel.DesignAxisCollection(
                    Chart,
                    Properties.GetPropertyDescriptor("ChartValueAxes"),
                    () => _subPages.OfType<ChartAxisTitlePage>().ForEach((p) => p.UpdateUi())
                );
            InitializeComponent(designer);
            // Binding runs after InitializeComponent because it needs _listAxes, and it does
            // nothing while that list is null.
            BindListBox();
            this.VisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// The handler runs on both show and hide. While any axis exists, it resets the selection
        /// to the first axis.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_listAxes.Items.Count > 0)
            {
                _listAxes.SelectedIndex = 0;
                // Called directly because setting SelectedIndex to a value it already holds raises
                // no change event, and the sub-pages still need the axis.
                OnSelectedAxisChanged();
            }
        }

        System.Drawing.Size GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(System.Drawing.Size constrainingSize)
        {
            // Takes the full offered width and a height that reaches down to the bottom edge of
            // the child panel.
            return new System.Drawing.Size(constrainingSize.Width, _childPanel.Bottom);
        }

        /// <summary>
        ///  移除当前选择的数值轴。
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }

            // The index is saved before removal so a neighbouring axis can be selected afterwards.
            // Removing index 2 selects 1. Removing index 0 selects 0, which is now the axis that
            // used to follow it.
            int originalIndex = _listAxes.SelectedIndex;
            _axes.RemoveAt(_listAxes.SelectedIndex);
            _listAxes.SelectedIndex = originalIndex > 0 ? originalIndex - 1 : 0;
            OnSelectedAxisChanged();
        }

        /// <summary>
        /// 获取一个值，该值指定能否删除当前数值轴。
        /// </summary>
        public bool CanDelete
        {
            get
            {
                // At least two axes are required, so a delete always leaves one or more axes.
                return _listAxes.SelectedIndex > -1 && _axes.Count > 1;
            }
        }

        public System.Collections.ICollection GetEntries()
        {
            // Returns the live axis collection itself, which the list box is also bound to.
            return _axes;
        }

        /// <summary>
        /// 当 <see cref="ChartYAxesListPage">ChartYAxesListPage</see> 的选定数值轴发生变化时，即发生此事件。
        /// </summary>
        public event EventHandler ItemChanged;

        public void MoveUp()
        {
            if (!CanMoveUp)
            {
                return;
            }

            // Moves the axis by removing it and inserting it one place earlier, so index 2 ends up
            // at 1. The selection then follows the moved axis.
            int selectedIndex = _listAxes.SelectedIndex;
            var entry = _axes[selectedIndex];
            _axes.RemoveAt(selectedIndex);
            _axes.Insert(selectedIndex - 1, entry);
            _listAxes.SelectedIndex = selectedIndex - 1;
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
            {
                return;
            }

            // Mirrors MoveUp: with three axes, the axis at 1 goes to 2 and stays selected.
            int selectedIndex = _listAxes.SelectedIndex;
            var entry = _axes[selectedIndex];
            _axes.RemoveAt(selectedIndex);
            _axes.Insert(selectedIndex + 1, entry);
            _listAxes.SelectedIndex = selectedIndex + 1;
        }

        /// <summary>
        /// 获取一个值，指示能否将当前数值轴上移。
        /// </summary>
        public bool CanMoveUp
        {
            get
            {
                return _listAxes.SelectedIndex > 0;
            }
        }

        /// <summary>
        /// 获取一个值，指示能否将当前数值轴下移。
        /// </summary>
        public bool CanMoveDown
        {
            get
            {
                // The last axis cannot move down: with Count 3, index 1 is allowed and index 2 is
                // not.
                return _listAxes.SelectedIndex > -1 && _listAxes.SelectedIndex < _axes.Count - 1;
            }
        }

        /// <summary>
        /// 将一个数值轴项添加到集合中。
        /// </summary>
        public void AddItem()
        {
            // Adding stops silently once six axes exist.
            if (_axes.Count >= 6)
            {
                return;
            }
            // Puts the wizard back on its first step (the title page) before the new axis appears.
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            // Painting of the list is suspended while the axis is added and selected. The
            // try/finally resumes it even if AddNew throws.
            _listAxes.BeginUpdate();
            try
            {
                _axes.AddNew();
                // Selects the last entry in the list.
                _listAxes.SelectedIndex = _listAxes.Items.Count - 1;
            }
            finally
            {
                _listAxes.EndUpdate();
            }
        }

        /// <summary>
        /// 用来验证指定的名称在数值轴中是否唯一的布尔方法。
        /// </summary>
        /// <param name="name">元素的名称。</param>
        /// <returns>如果至多一个数值轴具有指定的名称，则为True；否则为False。</returns>
        public bool IsUniqueName(string name)
        {
            // A count below 2 allows the name to belong to one axis, so an axis that already
            // carries the name still counts as unique.
            return _axes.Count(b => b.Name == name) < 2;
        }

        /// <summary>
        /// 当选定轴时执行。
        /// </summary>
        protected override void OnSelectedAxisChanged()
        {
            // The panel state and the ItemChanged event are updated before the selected axis is
            // pushed to the sub-pages.
            SetChildPanelEnabledState();
            OnItemChanged();
            int index = _listAxes.SelectedIndex;
            // Uses the list's selected index directly as the position in _axes, relying on the
            // list being bound to that same collection.
            var axis = _axes[index];
            foreach (var page in _subPages)
            {
                page.SelectedAxis = axis;
            }
        }

        private void ListAxesOnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedAxisChanged();
        }


        private void BindListBox()
        {
            if (_listAxes == null)
            {
                return;
            }

            // The list shows each axis's Name and uses the same property as its value.
            _listAxes.DisplayMember = "Name";
            _listAxes.ValueMember = "Name";
            _listAxes.DataSource = _axes;
        }

        private void OnItemChanged()
        {
            // The null-conditional call skips raising the event when it has no subscribers.
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetChildPanelEnabledState()
        {
            // The editing pages are disabled when the collection has no axes.
            _childPanel.Enabled = _axes.Count > 0;
        }

        /// <summary>
        /// Registers the page so that selection changes and title refreshes reach it, then returns
        /// it so it can be used inline in a step.
        /// </summary>
        private ChartAxisPageBase Subpage(ChartAxisPageBase page)
        {
            _subPages.Add(page);
            return page;
        }

        private WizardGroup BuildChildPanel(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.ChartDesigner chartDesigner)
        {
            // The steps are added in a fixed order: 0 title, 1 line style, 2 labels, 3 major
            // gridlines, 4 minor gridlines, 5 scale, 6 other. The start-page choice below depends
            // on these indices.
            var wizard = new WizardGroup(null, null, chartDesigner.ReportItem.Site);
            wizard.Steps.Add(new WizardStep(wizard, Subpage(new ChartAxisTitlePage(chartDesigner, false, this)),
                SR.ChartAxesSmartPanel.ChartYAxisTitlePageTitle, SR.ChartAxesSmartPanel.ChartYAxisTitlePageTitle,
                SR.ChartAxesSmartPanel.Title_16
            ));

            var chart = chartDesigner.ReportItem;
            // One StyleDesigner, built from the style of the chart's ValueAxis, is shared by the
            // line style page and the labels page.
            var axisStyle = new DesignAxis(chart.ValueAxis.Axis, chart).Style;
            var styleDesigner = new StyleDesigner(axisStyle, chart) { Site = chart.Site };
            wizard.Steps.Add(new WizardStep(
                wizard,
                Subpage(new ChartAxisStylePage(styleDesigner, chartDesigner, false)),
                SR.ChartAxesSmartPanel.ChartYAxisLineStylePageTitle, SR.ChartAxesSmartPanel.ChartYAxisLineStylePageTitle,
                SR.ChartAxesSmartPanel.LineStyle_16
            ));
            wizard.Steps.Add(new WizardStep(wizard, Subpage(
                    new ChartAxisLabelsPage(styleDesigner, chartDesigner, false)
                ),
                SR.ChartAxesSmartPanel.ChartYAxisLabelsPageTitle, SR.ChartAxesSmartPanel.ChartYAxisLabelsPageTitle,
                SR.ChartAxesSmartPanel.Labels_16
            ));
            wizard.Steps.Add(new WizardStep(
                wizard,
                Subpage(new ChartAxisMajorGridlinesPage(chartDesigner, false)),
                SR.ChartAxesSmartPanel.ChartYAxisMajorGridLinesPageTitle,
                SR.ChartAxesSmartPanel.ChartYAxisMajorGridLinesPageTitle,
                SR.ChartAxesSmartPanel.Major_Gridlines_16
            ));
            wizard.Steps.Add(new WizardStep(
                wizard,
                Subpage(new ChartAxisMinorGridlinesPage(chartDesigner, false)),
                SR.ChartAxesSmartPanel.ChartYAxisMinorGridLinesPageTitle,
                SR.ChartAxesSmartPanel.ChartYAxisMinorGridLinesPageTitle,
                SR.ChartAxesSmartPanel.Minor_Gridlines_16
            ));
            wizard.Steps.Add(new WizardStep(wizard, Subpage(
                    new ChartAxisScalePage(chartDesigner, false)
                ), SR.ChartAxesSmartPanel.ChartYAxisScalePageTitle, SR.ChartAxesSmartPanel.ChartYAxisScalePageTitle,
                SR.ChartAxesSmartPanel.Scale_16));
            // The "other" step is kept in a variable so the ReferenceLine target can select it
            // without an index.
            var otherPage = new WizardStep(wizard, Subpage(
                    new ChartAxisOtherPage(chartDesigner, false)
                ), SR.ChartAxesSmartPanel.ChartYAxisOtherPageTitle, SR.ChartAxesSmartPanel.ChartYAxisOtherPageTitle,
                SR.ChartAxesSmartPanel.Other_16);
            wizard.Steps.Add(otherPage);
            // Opens the wizard on the step that matches the designer's smart panel target. Any
            // other target leaves the wizard's own initial step in place.
            if (chartDesigner.SmartPanelTarget == Designers.Chart.ChartDesigner.SmartPanelPage.AxisYTitle)
            {
                wizard.CurrentStep = wizard.Steps[0];
            }
            else if (chartDesigner.SmartPanelTarget == Designers.Chart.ChartDesigner.SmartPanelPage.AxisYLabel)
            {
                wizard.CurrentStep = wizard.Steps[2];
            }
            else if (chartDesigner.SmartPanelTarget == Designers.Chart.ChartDesigner.SmartPanelPage.AxisYLine)
            {
                wizard.CurrentStep = wizard.Steps[1];
            }
            else if (chartDesigner.SmartPanelTarget == Designers.Chart.ChartDesigner.SmartPanelPage.ReferenceLine)
            {
                wizard.CurrentStep = otherPage;
            }
            return wizard;
        }
    }
}
