/*
 * Edits one grouping of a table: the field it groups by, its sort order, and its header, footer,
 * page-break and expand/collapse options. It works with two models. The first is the grouping
 * itself, set through OnSetViewModel. The second is the page-level TableGroupingsViewModel passed
 * to the constructor, whose layout flag and groupings list also drive the check boxes. Setting a
 * grouping fills both combo boxes, applies the enable rules and then binds every control. Later
 * changes on the page model rerun the enable rules, and emptying the groupings list unchecks all
 * six check boxes.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using RowGroupingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupingsViewModel;
    internal class TableGroupingsPanel : ViewModelEditorBase<RowGrouping2>
    {
        private ComboBox _groupbyComboBox;
        private ComboBox _sortingComboBox;
        private CheckBoxEx _includeGroupHeader;
        private CheckBoxEx _repeatGroupHeader;
        private CheckBoxEx _includeGroupFooter;
        private CheckBoxEx _repeatGroupFooter;
        private CheckBoxEx _startOnNewPage;
        private CheckBoxEx _expandCollapleGroup;
        /// <summary>
        /// Page-level model that supplies the layout flag and the groupings list this panel listens
        /// to.
        /// </summary>
        private RowGroupingsViewModel _pageModel;
        /// <summary>
        /// The last grouping set, kept so the page-model listener can rerun the enable rules on it.
        /// </summary>
        private RowGrouping2 _viewModel;

        public TableGroupingsPanel(DesignControlFactory ui, RowGroupingsViewModel tableGroupingsViewModel)
            : base(ui)
        {
            _pageModel = tableGroupingsViewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);
            DoubleBuffered = true;
            var tableLayout = CreateLayout();

            SubscribeToEvents();

            Controls.Add(tableLayout);
            ResumeLayout(true);
        }

        private void SubscribeToEvents()
        {
            // Subscribed once, from the constructor, for as long as the panel lives.
            _pageModel.Groupings.Items.ListChanged += Items_ListChanged;
        }

        private void Items_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only an empty list resets the boxes; adding, removing or changing items while at
            // least one remains leaves them as they are.
            if (!(_pageModel.Groupings.Items.Count > 0))
            {
                _includeGroupHeader.Checked = false;
                _repeatGroupHeader.Checked = false;
                _includeGroupFooter.Checked = false;
                _repeatGroupFooter.Checked = false;
                _startOnNewPage.Checked = false;
                _expandCollapleGroup.Checked = false;
            }
        }

        private TableLayoutPanel CreateLayout()
        {
            var layout = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
                new[] {
                    new Control[] {
                        DesignControlFactory.Label(DataBindingWizardResources.GroupByCaption),
                        _groupbyComboBox = DesignControlFactory.ComboBox(false, false)
                    },
                    new Control[]
                    {
                        DesignControlFactory.Label(DataBindingWizardResources.SortingCaption),
                        _sortingComboBox = DesignControlFactory.ComboBox(false, false)
                    },
                    new Control[]
                    {
                        null, _includeGroupHeader = Ui.CheckBox(DataBindingWizardResources.IncludeGroupHeaderCaption)
                    },
                     new Control[]
                    {
                        null, _repeatGroupHeader = Ui.CheckBox(DataBindingWizardResources.RepeatGroupHeaderCaption)
                    },
                      new Control[]
                    {
                        null, _includeGroupFooter = Ui.CheckBox(DataBindingWizardResources.IncludeGroupFooterCaption)
                    },
                       new Control[]
                    {
                        null, _repeatGroupFooter = Ui.CheckBox(DataBindingWizardResources.RepeatGroupFooterCaption)
                    },
                        new Control[]
                    {
                        null, _startOnNewPage = Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption)
                    },
                        new Control[]
                    {
                        null, _expandCollapleGroup = Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption)
                    },
                    new Control[]
                    {
                        null, DesignControlFactory.RowGap(0)
                    }
                });
            // Sorting items are shown by their Name member rather than by their ToString text.
            _sortingComboBox.DisplayMember = "Name";
            return layout;
        }

        /// <summary>
        /// Example: in columns layout, with page settings allowed and a footer included, include
        /// header, repeat header and expand/collapse are disabled, while repeat footer and start on
        /// new page are enabled. Include footer's enabled state is never changed here.
        /// </summary>
        private void UpdateCheckBoxes(RowGrouping2 viewModel)
        {
            _includeGroupHeader.Enabled = _pageModel.IsRowsLayout;
            _repeatGroupHeader.Enabled = _pageModel.IsRowsLayout && viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupHeader;
            _repeatGroupFooter.Enabled = viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupFooter;
            _startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
            _expandCollapleGroup.Enabled = _pageModel.IsRowsLayout && viewModel.IncludeGroupHeader;
        }

        protected override void OnSetViewModel(RowGrouping2 viewModel)
        {
            if (viewModel != null)
            {
                _viewModel = viewModel;
                // The group-by list is rebuilt from the selected field names and the first one is
                // picked; with no fields the box stays empty with nothing selected.
                _groupbyComboBox.Items.Clear();
                _groupbyComboBox.Items.AddRange(ViewModel.SelectedFields.Select(x => x.Name).ToArray());
                if (_groupbyComboBox.Items.Count > 0)
                    _groupbyComboBox.SelectedIndex = 0;
                _sortingComboBox.Items.Clear();
                // Sorting choices come from the grouping's own SortingValues, and the first is
                // preselected when any exist.
                _sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
                if (_sortingComboBox.Items.Count > 0)
                    _sortingComboBox.SelectedIndex = 0;

                // Enable states are set before binding, so they match the incoming grouping from
                // the start.
                UpdateCheckBoxes(viewModel);
                // The page-model listener uses the stored _viewModel rather than this parameter,
                // so it always acts on whichever grouping was set last.
                AddBindings(new[] {
                    viewModel.TwoWayBind(_groupbyComboBox,
                        m=>m.GroupName,
                        (t,v)=>
                        {
                            // Picking a field sets both names to the same text; for example,
                            // choosing "Region" gives GroupName and SourceFieldName both "Region".
                            t.GroupName = v;
                            t.SourceFieldName = v;
                        } ,
                        new ComboBoxTextAdapter(_groupbyComboBox) ),
                    viewModel.TwoWayBind(_sortingComboBox,
                        m=>m.SortingValue,
                        (t,v)=>t.SortingValue=v,
                        new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
                    _pageModel.Listen(_ => UpdateCheckBoxes(_viewModel)),
                    viewModel.TwoWayBind(_includeGroupHeader,
                        m=>m.IncludeGroupHeader,
                        (m,c)=>
                        {
                            m.IncludeGroupHeader = c;
                            // Toggling the header reruns the enable rules at once, because repeat
                            // header and expand/collapse depend on IncludeGroupHeader.
                            UpdateCheckBoxes(m);
                        },
                        new CheckBoxAdapter(_includeGroupHeader)),
                    viewModel.TwoWayBind(_repeatGroupHeader,
                        m=>m.RepeatGroupHeader,
                        (m,c)=>
                        {
                            m.RepeatGroupHeader = c;
                        },
                        new CheckBoxAdapter(_repeatGroupHeader)),
                    viewModel.TwoWayBind(_includeGroupFooter,
                        m=>m.IncludeGroupFooter,
                        (m,c)=>
                        {
                            m.IncludeGroupFooter = c;
                            // Toggling the footer reruns the enable rules, because repeat footer
                            // depends on IncludeGroupFooter.
                            UpdateCheckBoxes(m);
                        },
                        new CheckBoxAdapter(_includeGroupFooter)),
                    viewModel.TwoWayBind(_repeatGroupFooter,
                        m=>m.RepeatGroupFooter,
                        (m,c)=>
                        {
                            m.RepeatGroupFooter = c;
                        },
                      new CheckBoxAdapter(_repeatGroupFooter)),
                    viewModel.TwoWayBind(_startOnNewPage,
                        m=>m.StartEachGroupOnNewPage,
                        (m,c)=>
                        {
                            m.StartEachGroupOnNewPage = c;
                        },
                        new CheckBoxAdapter(_startOnNewPage)),
                    viewModel.TwoWayBind(_expandCollapleGroup,
                        m=>m.IsExpandCollapse,
                        (m,c)=>
                        {
                            m.IsExpandCollapse = c;
                        },
                        new CheckBoxAdapter(_expandCollapleGroup)),
                });
            }
            else
            {
                // A null grouping only clears the combo selections. The check boxes keep their
                // state, and _viewModel still holds the previous grouping.
                _groupbyComboBox.SelectedItem = null;
                _sortingComboBox.SelectedItem = null;
            }
        }
    }
}
