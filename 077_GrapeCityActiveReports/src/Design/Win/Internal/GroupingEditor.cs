/*
 * Edits one grouping level of a rows/columns report layout: a "group by" field, a sort option and
 * six checkboxes for header, footer, paging and expand/collapse. The shared RowsLayoutModel is
 * stored before the controls are built, because SubscribeToEvents reads it. When the editor
 * receives a RowsLayoutGroup, OnSetViewModel fills both combo boxes and sets which checkboxes are
 * enabled. It then binds every control two-way to that group. UpdateCheckBoxes is re-run whenever
 * the shared model reports a change or a header or footer checkbox changes, so dependent options
 * follow their prerequisites.
 */
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class GroupingEditor : ViewBase<RowsLayoutGroup>
  {
    private ComboBox _groupbyComboBox;
    private ComboBox _sortingComboBox;
    private CheckBoxEx _includeGroupHeader;
    private CheckBoxEx _repeatGroupHeader;
    private CheckBoxEx _includeGroupFooter;
    private CheckBoxEx _repeatGroupFooter;
    private CheckBoxEx _startOnNewPage;
    private CheckBoxEx _expandCollapleGroup;

    private RowsLayoutModel _groupingsViewModel;
    /// <summary>
    /// Holds the group passed to OnSetViewModel so the shared-model listener can recompute checkbox
    /// states for the current group.
    /// </summary>
    private RowsLayoutGroup _viewModel;
    public GroupingEditor(ControlFactory context, RowsLayoutModel groupingsViewModel) : base(context)
    {
      this._groupingsViewModel = groupingsViewModel;
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Margin = Padding.Empty;
      this.Padding = Padding.Empty;
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.DoubleBuffered = true;

      TableLayoutPanel layout = this.CreateLayout();
      this.SubscribeToEvents();
      this.Controls.Add(layout);

      this.ResumeLayout(true);
    }

    private void SubscribeToEvents()
    {
      // Subscribed after CreateLayout has run, so the handler never sees unassigned checkbox
      // fields.
      this._groupingsViewModel.Groupings.Items.ListChanged += this.Items_ListChanged;
    }

    private void Items_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
      // Acts only when the groupings list has become empty; while one or more groupings remain, a
      // change to the list leaves the checkboxes alone. The combo boxes are not reset here.
      if (this._groupingsViewModel.Groupings.Items.Count > 0)
      {
        return;
      }
      this._includeGroupHeader.Checked = false;
      this._repeatGroupHeader.Checked = false;
      this._includeGroupFooter.Checked = false;
      this._repeatGroupFooter.Checked = false;
      this._startOnNewPage.Checked = false;
      this._expandCollapleGroup.Checked = false;
    }

    private TableLayoutPanel CreateLayout()
    {
      TableLayoutPanel fieldsLayout = ControlFactory.TableLayoutEditors(
      new ColumnStyle[]
      {
        ControlFactory.ColumnAuto(),
        ControlFactory.ColumnPercent(100),
      },
      new Control[][]
      {
        new Control[]
        {
          ControlFactory.Label(DataBindingWizardResources.GroupByCaption),
          this._groupbyComboBox =  ControlFactory.ComboBox(false, false)
        },
        new Control[]
        {
          ControlFactory.Label(DataBindingWizardResources.SortingCaption),
          this._sortingComboBox =  ControlFactory.ComboBox(false, false)
        },
        new Control[]
        {
          null,
          this._includeGroupHeader = this.Ui.CheckBox(DataBindingWizardResources.IncludeGroupHeaderCaption)
        },
        new Control[]
        {
          null,
          this._repeatGroupHeader = this.Ui.CheckBox(DataBindingWizardResources.RepeatGroupHeaderCaption)
        },
        new Control[]
        {
          null,
          this._includeGroupFooter = this.Ui.CheckBox(DataBindingWizardResources.IncludeGroupFooterCaption)
        },
        new Control[]
        {
          null,
          this._repeatGroupFooter = this.Ui.CheckBox(DataBindingWizardResources.RepeatGroupFooterCaption)
        },
        new Control[]
        {
          null,
          this._startOnNewPage = this.Ui.CheckBox(DataBindingWizardResources.StartOnNewPageCaption)
        },
        new Control[]
        {
          null,
          this._expandCollapleGroup = this.Ui.CheckBox(DataBindingWizardResources.ExpandCollapseCaption)
        },
        new Control[]
        {
          null,
          ControlFactory.RowGap(0)
        },
      });

      // Sort options are added as objects, so the list shows each item's Name property.
      this._sortingComboBox.DisplayMember = "Name";

      return fieldsLayout;
    }

    /// <summary>
    /// Enabling rules: header options and expand/collapse need the rows layout, and repeat header,
    /// repeat footer and start on new page need IsPageSettingsAllowed. Repeat header and
    /// expand/collapse also need the header included, and repeat footer needs the footer included.
    /// For example, in columns layout with paging allowed and both header and footer included, only
    /// repeat footer, start on new page and include footer stay enabled. Include footer is never
    /// changed here.
    /// </summary>
    private void UpdateCheckBoxes(RowsLayoutGroup viewModel)
    {
      this._includeGroupHeader.Enabled = this._groupingsViewModel.IsRowsLayout;
      this._repeatGroupHeader.Enabled = this._groupingsViewModel.IsRowsLayout && viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupHeader;
      this._repeatGroupFooter.Enabled = viewModel.IsPageSettingsAllowed && viewModel.IncludeGroupFooter;
      this._startOnNewPage.Enabled = viewModel.IsPageSettingsAllowed;
      this._expandCollapleGroup.Enabled = this._groupingsViewModel.IsRowsLayout && viewModel.IncludeGroupHeader;
    }

    protected override void OnSetViewModel(RowsLayoutGroup viewModel)
    {
      if (viewModel != null)
      {
        this._viewModel = viewModel;
        this._groupbyComboBox.Items.Clear();
        this._groupbyComboBox.Items.AddRange(
          this.ViewModel.SelectedFields.Select(e => e.Name).ToArray());
        // Picks the first field when any exist; with no selected fields the box stays empty and
        // unselected.
        if (this._groupbyComboBox.Items.Count > 0)
        {
          this._groupbyComboBox.SelectedIndex = 0;
        }

        this._sortingComboBox.Items.Clear();
        this._sortingComboBox.Items.AddRange(
          viewModel.SortingValues.Cast<object>().ToArray());
        if (this._sortingComboBox.Items.Count > 0)
        {
          this._sortingComboBox.SelectedIndex = 0;
        }

        this.UpdateCheckBoxes(viewModel);
        this.AddBindings(
          viewModel.TwoWayBind<ComboBox, RowsLayoutGroup, string>(
            this._groupbyComboBox,
            m => m.GroupName,
            (ivm, v) =>
            {
              // Choosing a field both names the group and sets its source field to that same field
              // name.
              ivm.GroupName = v;
              ivm.SourceFieldName = v;
            },
            new ComboBoxTextAdapter(this._groupbyComboBox)),
        viewModel.TwoWayBind<ComboBox, RowsLayoutGroup, SortingOption>(
          this._sortingComboBox,
          m => m.SortingValue,
          (ivm, v) => ivm.SortingValue = v,
          new ComboBoxValueAdapter<SortingOption>(this._sortingComboBox)),
        this._groupingsViewModel.Listen(_ => this.UpdateCheckBoxes(this._viewModel)),
        viewModel.TwoWayBind<CheckBoxEx, RowsLayoutGroup, bool>(this._includeGroupHeader, m => m.IncludeGroupHeader, (i, v) =>
          {
            i.IncludeGroupHeader = v;
            // Re-evaluated at once so repeat header and expand/collapse become enabled or disabled
            // as the header is toggled.
            this.UpdateCheckBoxes(i);
          },
          new CheckBoxAdapter(this._includeGroupHeader)),
        viewModel.TwoWayBind<CheckBoxEx, RowsLayoutGroup, bool>(this._repeatGroupHeader, m => m.RepeatGroupHeader, (i, v) => i.RepeatGroupHeader = v, new CheckBoxAdapter(this._repeatGroupHeader)),
        viewModel.TwoWayBind<CheckBoxEx, RowsLayoutGroup, bool>(this._includeGroupFooter, m => m.IncludeGroupFooter, (i, v) =>
          {
            i.IncludeGroupFooter = v;
            // Re-evaluated so repeat footer follows the include-footer state.
            this.UpdateCheckBoxes(i);
          },
          new CheckBoxAdapter(this._includeGroupFooter)),
        viewModel.TwoWayBind<CheckBoxEx, RowsLayoutGroup, bool>(this._repeatGroupFooter, m => m.RepeatGroupFooter, (i, v) => i.RepeatGroupFooter = v, new CheckBoxAdapter(this._repeatGroupFooter)),
        viewModel.TwoWayBind<CheckBoxEx, RowsLayoutGroup, bool>(this._startOnNewPage, m => m.StartEachGroupOnNewPage, (i, v) => i.StartEachGroupOnNewPage = v, new CheckBoxAdapter(this._startOnNewPage)),
        viewModel.TwoWayBind<CheckBoxEx, RowsLayoutGroup, bool>(this._expandCollapleGroup, m => m.IsExpandCollapse, (i, v) => i.IsExpandCollapse = v, new CheckBoxAdapter(this._expandCollapleGroup)));
      }
      else
      {
        // With no group, only the combo selections are cleared; no bindings are added.
        this._groupbyComboBox.SelectedItem = null;
        this._sortingComboBox.SelectedItem = null;
      }
    }
  }
}
