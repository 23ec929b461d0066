/*
 * Builds the smart-panel wizard for a subreport report item. CreateHomePageWizard assembles a
 * WizardGroup of five steps (general, visibility, navigation, parameters, data output), and
 * BuildParametersSmartPanel builds a group holding only the parameters step. Each step wraps a
 * page constructed from the designer, and the page hosts its editor control inside a
 * suspended-layout transaction. The general layout writes checkbox changes back through its parent
 * page's property provider. The parameters editor pairs a collection toolbar with a grid bound to
 * a binding list that wraps the subreport's ParameterCollection, offers value hints built from
 * every data set field, and moves or deletes the grid's current row.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Subreport = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal class SubreportWizard
  {
    /// <summary>
    /// Registers the embedded smart panel resources of the subreport.
    /// </summary>
    static SubreportWizard()
    {
      // A static constructor runs before the first use of the type, so the resources are
      // registered before any step reads the Subreport titles or icons; here Subreport is the
      // resource class alias, not the report model type.
      EmbeddedResourceManager.InjectTo(typeof(Subreport));
    }

    public static IWizardNavigator CreateHomePageWizard(SubreportDesigner designer)
    {
      // The report item's component site serves as the service provider for the whole group.
      var provider = ((Component)designer.ReportItem).Site;

      var group = new WizardGroup(null, null, provider);
      // Steps appear in the order they are added, so the general page comes first and data output
      // last.
      group.Steps.Add(new WizardStep(
        group,
        new GeneralPage(designer),
        Subreport.SubreportSmartPanelGeneralPageTitle,
        Subreport.SubreportSmartPanelGeneralTitle,
        Subreport.SubreportGeneral_16));
      group.Steps.Add(new WizardStep(
        group,
        new VisibilityPage(designer),
        Subreport.SubreportSmartPanelVisibilityPageTitle,
        Subreport.SubreportSmartPanelVisibilityTitle,
        Subreport.Visibility_16));
      group.Steps.Add(new WizardStep(
        group,
        new NavigationPage(designer),
        Subreport.SubreportSmartPanelNavigationPageTitle,
        Subreport.SubreportSmartPanelNavigationTitle,
        Subreport.Navigation_16));
      group.Steps.Add(new WizardStep(
        group,
        new ParametersPage(designer),
        Subreport.SubreportSmartPanelParametersPageTitle,
        Subreport.SubreportSmartPanelParametersTitle,
        Subreport.Parameters_16));
      // This step takes its icon from the Common resources rather than the Subreport ones.
      group.Steps.Add(new WizardStep(
        group,
        new DataOutputPage(designer),
        Subreport.SubreportSmartPanelDataOutputPageTitle,
        Subreport.SubreportSmartPanelDataOutputTitle,
        Common.Data_Output_16));
      return group;
    }

    /// <summary>
    /// Gives a group with only the parameters step, built the same way as the fourth step of the
    /// home page wizard.
    /// </summary>
    public static WizardGroup BuildParametersSmartPanel(SubreportDesigner subreportDesigner)
    {
      WizardGroup result = new WizardGroup(null, null, subreportDesigner.ReportItem.Site);

      result.Steps.Add(new WizardStep(
        result,
        new ParametersPage(subreportDesigner),
        GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport.SubreportSmartPanelParametersPageTitle,
        GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport.SubreportSmartPanelParametersTitle,
        GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport.Parameters_16));

      return result;
    }

    #region Support classes

    /// <summary>
    /// Base page for the Subreport wizard pages.
    /// </summary>
    private class SubreportPageBase : ReportItemPageBase
    {
      /// <summary>
      /// Defaults the stack layout flag to true, so GeneralPage and VisibilityPage get a stack
      /// layout from the base page.
      /// </summary>
      protected SubreportPageBase(SubreportDesigner designer, string panelName)
          : this(designer, true, panelName)
      {
      }

      protected SubreportPageBase(SubreportDesigner designer, bool useStackLayoutManager, string panelName)
        : base(designer, useStackLayoutManager, panelName)
      {
      }
    }

    #endregion

    #region Page definitions
    /// <summary>
    /// The general page for the subreport wizard.
    /// </summary>
    private class GeneralPage : SubreportPageBase
    {
      public GeneralPage(SubreportDesigner designer) : base(designer, "General_Panel")
      {
        // Layout stays suspended while the editor and layout manager are added and resumes when
        // the using block ends.
        using (SuspendLayoutTransaction.Create(this))
        {
          Controls.Add(new SubreportGeneralLayout(ServiceProvider, ReportItem));
          // Registering the layout manager in ComponentsToDispose ties its lifetime to the page.
          ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
        }
      }

      public override Guid UserContext => SmartPanelContexts.SubreportSPGeneralContext;
      /// <summary>
      /// Re-exposes the base property provider as internal so SubreportGeneralLayout's checkbox
      /// handlers can write through it.
      /// </summary>
      internal new PropertyItemProvider Properties => base.Properties;
    }


    /// <summary>
    /// The visibility wizard page.
    /// </summary>
    private class VisibilityPage : SubreportPageBase
    {
      private VisibilityEditor _visibilityEditor;

      public VisibilityPage(SubreportDesigner designer) : base(designer, "Visibility_Panel")
      {
        // The editor is built before the layout transaction and edits the item's Visibility
        // through a wrapper that also holds the item.
        _visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
        using (SuspendLayoutTransaction.Create(this))
        {
          Controls.Add(_visibilityEditor);
          ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
        }
      }

      public override Guid UserContext => SmartPanelContexts.SubreportSPVisibilityContext;
    }

    private class NavigationPage : ReportItemPageBase
    {
      private DocumentMapLabelAndBookmarkId _documentMapLabelAndBookmarkId;

      /// <summary>
      /// Passes false for the stack layout flag to the base page and then registers its own
      /// StackLayoutManager below.
      /// </summary>
      public NavigationPage(ReportItemDesigner designer) : base(designer, false, "Navigation_Panel")
      {
        _documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);

        using (SuspendLayoutTransaction.Create(this))
        {
          Controls.Add(_documentMapLabelAndBookmarkId);
          ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
        }
      }

      public override Guid UserContext => SmartPanelContexts.SubreportSPNavigationContext;
    }

    private class ParametersPage : ReportItemPageBase
    {
      private SubreportParameterEditor _subreportParameterEditor;

      public ParametersPage(ReportItemDesigner designer) : base(designer, false, "Parameters_Panel")
      {
        // The cast means this page works only when ReportItem is a model Subreport; any other item
        // type raises InvalidCastException here.
        _subreportParameterEditor = new SubreportParameterEditor(ServiceProvider, ((GrapeCity.ActiveReports.PageReportModel.Subreport)ReportItem).Parameters, ReportItem);
        // No stack layout manager is used here; the editor is docked to fill the page instead.
        using (new SuspendLayoutTransaction(this, true))
        {
          _subreportParameterEditor.Dock = DockStyle.Fill;
          this.Controls.Add(_subreportParameterEditor);
        }
      }

      public override Guid UserContext => SmartPanelContexts.SubreportSPParametersContext;
    }
    private class DataOutputPage : ReportItemPageBase
    {
      public DataOutputPage(ReportItemDesigner designer) : base(designer, false, "DataOutput_Panel")
      {
        using (SuspendLayoutTransaction.Create(this))
        {
          Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
          ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
        }
      }

      public override Guid UserContext => SmartPanelContexts.SubreportSPDataOutputContext;
    }

    #endregion

    #region Editor classes

    /// <summary>
    /// Extends the name-and-tooltip editor with a report name selector and two checkboxes for theme
    /// substitution and style sheet inheritance.
    /// </summary>
    private sealed class SubreportGeneralLayout : ReportItemNameAndToolTipEditor
    {
      private TypedValueEditor _subreportCombo;
      private CheckBoxEx _checkBoxSubstTheme, _checkBoxInheritStyleSheet;

      public SubreportGeneralLayout(IServiceProvider serviceProvider, ReportItem reportItem)
        : base(serviceProvider, reportItem)
      {
      }

      /// <summary>
      /// The base controls are created first, so the subreport controls follow the name and tooltip
      /// fields. Each checkbox reads its initial state from the model before its CheckedChanged
      /// handler is attached, so the initial assignment does not write the value back.
      /// </summary>
      protected override void InitializeComponent()
      {
        base.InitializeComponent();

        _subreportCombo = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport.SubreportSmartPanelSubreportLabel, _component, nameof(PageReportModel.Subreport.ReportName));
        Controls.Add(_subreportCombo);

        _checkBoxSubstTheme = new CheckBoxEx(ServiceProvider);
        _checkBoxSubstTheme.Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport.SubreportSmartPanelSubstThemeLabel;
        _checkBoxSubstTheme.Checked = (_component as PageReportModel.Subreport).SubstituteThemeOnSubreport;
        _checkBoxSubstTheme.CheckedChanged += checkBoxSubstTheme_CheckedChanged;
        Controls.Add(_checkBoxSubstTheme);

        _checkBoxInheritStyleSheet = new CheckBoxEx(ServiceProvider);
        _checkBoxInheritStyleSheet.Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Subreport.SubreportSmartPanelInheritStylesLabel;
        _checkBoxInheritStyleSheet.Checked = (_component as PageReportModel.Subreport).InheritStyleSheet;
        _checkBoxInheritStyleSheet.CheckedChanged += checkBoxInheritStyleSheet_CheckedChanged;
        Controls.Add(_checkBoxInheritStyleSheet);
      }

      /// <summary>
      /// Writes by property name through the parent GeneralPage; if this control is not placed
      /// directly in a GeneralPage, the cast gives null and the assignment throws
      /// NullReferenceException.
      /// </summary>
      private void checkBoxSubstTheme_CheckedChanged(object sender, EventArgs e)
      {
        (Parent as GeneralPage).Properties["SubstituteThemeOnSubreport"] = _checkBoxSubstTheme.Checked;
      }

      private void checkBoxInheritStyleSheet_CheckedChanged(object sender, EventArgs e)
      {
        (Parent as GeneralPage).Properties["InheritStyleSheet"] = _checkBoxInheritStyleSheet.Checked;
      }
    }

    /// <summary>
    /// Provides a panel for editing a collection of parameters.
    /// </summary>
    internal class SubreportParameterEditor : DesignerActionContainer
    {
      /// <summary>
      /// The grid holds the bound parameter list, and the toolbar is built over it to drive its
      /// collection commands.
      /// </summary>
      private ParametersGrid _parametersGrid;
      private CollectionToolbar _collectionToolbar;

      /// <summary>
      /// Occurs when the parameters collection has been changed.
      /// </summary>
      public event EventHandler ParametersChanged;

      /// <summary>
      /// Initializes a new instance of the <see cref="SubreportParameterEditor"/> class.
      /// </summary>
      /// <param name="serviceProvider">The service provider for this editor.</param>
      /// <param name="owner">Owner report item.</param>
      public SubreportParameterEditor(IServiceProvider serviceProvider, ReportItem owner)
          : this(serviceProvider, null, owner)
      {
      }
      /// <summary>
      /// Initializes a new instance of the <see cref="SubreportParameterEditor"/> class.
      /// </summary>
      /// <param name="serviceProvider">The service provider for this editor.</param>
      /// <param name="parameters">The collection of parameters to edit.</param>
      /// <param name="owner">Owner report item.</param>
      public SubreportParameterEditor(IServiceProvider serviceProvider, ParameterCollection parameters, ReportItem owner)
          : base(serviceProvider)
      {
        // InitializeComponent must run first because SetParameters forwards to the grid that it
        // creates.
        this.InitializeComponent(owner);
        this.SetParameters(parameters);
      }

      /// <summary>
      /// The toolbar is docked to the top and the grid fills the rest. BringToFront moves the grid
      /// to the front of the z-order, so it is docked last and takes only the space the toolbar
      /// leaves.
      /// </summary>
      private void InitializeComponent(ReportItem owner)
      {
        this._parametersGrid = new ParametersGrid(this.ServiceProvider, owner);
        this._collectionToolbar = new CollectionToolbar(this._parametersGrid, Common.ParametersLabel, this.ServiceProvider);

        using (new SuspendLayoutTransaction(this, true))
        {
          this.Controls.Clear();

          this._collectionToolbar.Dock = DockStyle.Top;

          this._parametersGrid.ParametersChanged += this.OnParametersChanged;
          this._parametersGrid.Dock = DockStyle.Fill;

          this.Controls.Add(this._collectionToolbar);
          this.Controls.Add(this._parametersGrid);
          this._parametersGrid.BringToFront();
        }
      }

      /// <summary>
      /// Relays the grid's ParametersChanged event with the grid's original sender and arguments.
      /// </summary>
      private void OnParametersChanged(object sender, EventArgs e)
      {
        if (ParametersChanged != null)
        {
          this.ParametersChanged(sender, e);
        }
      }

      /// <summary>
      /// Sets the parameters collection that this editor modifies.
      /// </summary>
      /// <param name="parameters">The collection of parameters.</param>
      public void SetParameters(ParameterCollection parameters)
      {
        // Passes null as the fields collection editor, since the grid's SetParameters does not use
        // that argument.
        this._parametersGrid.SetParameters(parameters, null);
      }

      #region Grid definition

      /// <summary>
      /// Defines the grid that edits the subreport parameters.
      /// </summary>
      private sealed class ParametersGrid : UserControl, INonSortableCollectionEditor
      {
        private IServiceProvider _serviceProvider;
        private System.Windows.Forms.DataGridView dataGrid;
        /// <summary>
        /// Binding list wrapping the current ParameterCollection; null until SetParameters or the
        /// three-argument constructor assigns it.
        /// </summary>
        private ParameterCollectionBindingList designParameters;

        /// <summary>
        /// Occurs whenever the contents of this collction have been changed.
        /// </summary>
        public event EventHandler ParametersChanged;

        /// <summary>
        /// The grid comes from the smart panel factory, and its CurrentCellChanged hook is attached
        /// only after the control is added and layout resumed.
        /// </summary>
        private void InitializeComponent()
        {
          this.SuspendLayout();

          this.dataGrid = DataGridEx.SmartPanelGrid(_serviceProvider);
          this.dataGrid.Dock = DockStyle.Fill;
          this.dataGrid.Location = new System.Drawing.Point(0, 0);
          this.dataGrid.Name = "dataGrid";
          this.dataGrid.RowHeadersWidth = 20;
          this.dataGrid.Size = new System.Drawing.Size(224, 152);
          this.dataGrid.TabIndex = 0;

          this.Controls.Add(this.dataGrid);
          this.Name = "ParametersGrid";
          this.Size = new System.Drawing.Size(224, 152);

          this.ResumeLayout(false);

          this.HookGridEvents();
        }
        private ReportItem _owner;
        public ParametersGrid(IServiceProvider serviceProvider, ReportItem owner)
        {
          _serviceProvider = serviceProvider;
          _owner = owner;
          this.InitializeComponent();
          // At this point designParameters is still null, so the first bind leaves the grid
          // without a data source until SetParameters runs.
          RebindGrid();
        }

        public ParametersGrid(ParameterCollection parameters, IServiceProvider serviceProvider, ReportItem owner)
        :this(serviceProvider, owner)
        {
          // Rejects a null collection before any binding list is built.
          if (parameters == null)
          {
            throw new ArgumentNullException(nameof(parameters));
          }

          this.AttachedSortingEvents();
          this.designParameters = new ParameterCollectionBindingList(parameters, owner);
        }

        /// <summary>
        /// Subscribes to ListChanged on the current binding list; it does nothing when no list is
        /// set. It is paired with DetachSortingEvents so the list raises ParametersChanged through
        /// this grid.
        /// </summary>
        private void AttachedSortingEvents()
        {
          if (this.designParameters != null)
          {
            this.designParameters.ListChanged += this.OnParameterChanged;
          }
        }

        private void DetachSortingEvents()
        {
          if (this.designParameters != null)
          {
            this.designParameters.ListChanged -= this.OnParameterChanged;
          }
        }

        private void OnParameterChanged(object sender, ListChangedEventArgs e)
        {
          if (this.ParametersChanged != null)
          {
            this.ParametersChanged(sender, e);
          }
        }

        private bool isDisposed;
        /// <summary>
        /// The isDisposed flag turns repeated calls into no-ops, and base.Dispose runs in the
        /// finally block even if unhooking throws. Grid events are unhooked only when disposing is
        /// true, while the list subscription is removed in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
          if (isDisposed)
          {
            return;
          }

          try
          {
            if (disposing)
            {
              this.UnhookGridEvents();
            }

            if (this.designParameters != null)
            {
              this.DetachSortingEvents();
            }

            isDisposed = true;
          }
          finally
          {
            base.Dispose(disposing);
          }
        }

        /// <summary>
        /// Sets the parameters collection.
        /// </summary>
        /// <param name="parameters">The collection of parameters.</param>
        /// <param name="fieldsCollectionEditor">The main element names collection editor.</param>
        public void SetParameters(ParameterCollection parameters, ISortableCollectionEditor fieldsCollectionEditor)
        {
          // Detaching from the old list before replacing it stops that list from raising
          // ParametersChanged after the swap. The new list is then attached and the columns are
          // rebuilt around it.
          this.DetachSortingEvents();

          this.designParameters = new ParameterCollectionBindingList(parameters, _owner);

          this.AttachedSortingEvents();
          this.RebindGrid();
        }

        private void OnItemChanged()
        {
          // Copying the delegate to a local means a handler removed between the check and the call
          // cannot cause a null invocation.
          var handler = this.ItemChanged;
          handler?.Invoke(this, EventArgs.Empty);
        }

        #region Event handlers

        private void CurrentCellChangedHandler(object sender, EventArgs e)
        {
          this.OnItemChanged();
        }

        #endregion

        #region Event management

        private void HookGridEvents()
        {
          this.dataGrid.CurrentCellChanged += this.CurrentCellChangedHandler;
        }

        private void UnhookGridEvents()
        {
          if (this.dataGrid == null)
          {
            return;
          }

          this.dataGrid.CurrentCellChanged -= this.CurrentCellChangedHandler;
        }

        #endregion

        #endregion

        /// <summary>
        /// Collects one expression per field across every data set of the report, each prefixed
        /// with "=", and returns an empty collection when the service provider gives no report. A
        /// field name that appears in two data sets yields two identical entries.
        /// </summary>
        private static StringCollection GetFieldsForAllDataSets(IServiceProvider serviceProvider)
        {
          var sc = new StringCollection();
          var report = ReportHelper.GetReportFromServiceProvider(serviceProvider);
          if (report == null)
            return sc;

          foreach (GrapeCity.ActiveReports.PageReportModel.DataSet set in report.DataSets)
          {
            foreach (Field field in set.Fields)
            {
              sc.Add($"={ReportHelper.GenerateFieldValueExpression(field.Name)}");
            }
          }

          return sc;
        }

        /// <summary>
        /// The grid is hidden while its columns are rebuilt, and the finally block shows it again
        /// even if rebuilding throws. Columns are cleared first, so each rebind yields exactly the
        /// name and value columns.
        /// </summary>
        private void RebindGrid()
        {
          this.dataGrid.Hide();
          try
          {
            this.dataGrid.Columns.Clear();
            this.dataGrid.DataSource = designParameters;
            this.dataGrid.RowHeadersWidth = 16;
            var nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.DataPropertyName = "Name";
            nameColumn.HeaderText = ParameterWrapper.NameColumnHeaderText;
            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // Row height is set one pixel taller than a default TextBox so the cell editors fit
            // inside a row.
            dataGrid.RowTemplate.Height = new TextBox().Height + 1;

            this.dataGrid.Columns.Add(nameColumn);

            DataGridViewComboboxColumnEx valueColumn = new DataGridViewComboboxColumnEx(_serviceProvider);
            valueColumn.DropDownStyle = ComboBoxStyle.DropDown;
            valueColumn.DataPropertyName = "Value";
            valueColumn.HeaderText = ParameterWrapper.ValueColumnHeaderText;
            valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // The hint list is computed at each rebind, so fields added to a data set later appear
            // only after the next SetParameters.
            valueColumn.DropDownItems = PopulateExpressionHints().ToArray();

            this.dataGrid.Columns.Add(valueColumn);
          }
          finally
          {
            this.dataGrid.Show();
          }
        }

        private IEnumerable<string> PopulateExpressionHints()
        {
          // The ValueExpression resource entry is always the first hint, ahead of the field
          // expressions.
          yield return GrapeCity.ActiveReports.Design.Resources.CommonResources.ValueExpression;
          var fields = GetFieldsForAllDataSets(this._serviceProvider);
          if (fields == null)
            yield break;
          foreach (var expr in fields)
          {
            yield return expr;
          }
        }


        /// <summary>
        /// Gets the collection of edited parameter objects.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.Parameter[] GetParameter()
        {
          // Copies the wrappers into a new array, so callers get a snapshot that later grid edits
          // do not change.
          var entries = new List<GrapeCity.ActiveReports.PageReportModel.Parameter>();
          if (designParameters != null)
          {
            foreach (ParameterWrapper wrapper in designParameters)
            {
              entries.Add(wrapper);
            }
          }

          return entries.ToArray();
        }

        /// <summary>
        /// Occurs whenever an entry has changed.
        /// </summary>
        public event EventHandler ItemChanged;

        /// <summary>
        /// Moves the current element up in the collection of elements, if one exists.
        /// </summary>
        public void MoveUp()
        {
          if (this.designParameters == null)
          {
            return;
          }

          // For example, with the current cell in row 2, the entry moves to index 1 and the
          // current cell follows it to row 1 in the same column.
          if (this.CanMoveUp)
          {
            var row = this.dataGrid.CurrentCell.RowIndex;
            var col = this.dataGrid.CurrentCell.ColumnIndex;
            designParameters.MoveUp(row);
            this.dataGrid.CurrentCell = this.dataGrid[col, row - 1];
          }
        }

        /// <summary>
        /// Moves the current element down in the collection of elements, if one exists.
        /// </summary>
        public void MoveDown()
        {
          if (this.designParameters == null)
          {
            return;
          }

          if (this.CanMoveDown)
          {
            var row = this.dataGrid.CurrentCell.RowIndex;
            var col = this.dataGrid.CurrentCell.ColumnIndex;
            designParameters.MoveDown(row);
            this.dataGrid.CurrentCell = this.dataGrid[col, row + 1];
          }
        }

        /// <summary>
        /// Deletes the current element in the collection of elements, if one exists.
        /// </summary>
        public void Delete()
        {
          if (this.designParameters == null)
          {
            return;
          }

          if (this.CanDelete)
          {
            var row = this.dataGrid.CurrentCell.RowIndex;
            var col = this.dataGrid.CurrentCell.ColumnIndex;
            designParameters.RemoveAt(row);
            // With three entries, deleting row 2 leaves a count of 2, so the selection moves to
            // row 1. Deleting row 0 or row 1 falls into the else branch, which selects the first
            // cell and raises ItemChanged.
            if (row >= designParameters.Count && row > 0)
            {
              this.dataGrid.CurrentCell = this.dataGrid[col, row - 1];
            }
            else
            {
              this.dataGrid.CurrentCell = this.dataGrid[0, 0];
              this.OnItemChanged();
            }
          }
        }

        /// <summary>
        /// Gets a value indicating whether the selected parameter can be moved up.
        /// </summary>
        public bool CanMoveUp
        {
          get
          {
            if (this.designParameters == null)
            {
              return false;
            }

            // Allows rows 1 through Count-1 only. The bound count check excludes the grid's extra
            // new-row line, and the IsNew check excludes an entry still being added.
            return this.dataGrid?.CurrentCell != null
              && this.dataGrid.CurrentCell.RowIndex > 0
              && this.dataGrid.CurrentCell.RowIndex < this.designParameters.Count
              && !this.designParameters[this.dataGrid.CurrentCell.RowIndex].IsNew;
          }
        }

        /// <summary>
        /// Gets a value indicating whether the selected parameter can be moved down.
        /// </summary>
        public bool CanMoveDown
        {
          get
          {
            if (this.designParameters == null)
            {
              return false;
            }

            // Allows rows 0 through Count-2; for example, with three entries only rows 0 and 1 can
            // move down. Unlike the other two checks, this one does not test IsNew.
            return this.dataGrid?.CurrentCell != null
              && this.dataGrid.CurrentCell.RowIndex >= 0
              && this.dataGrid.CurrentCell.RowIndex < this.designParameters.Count - 1;
          }
        }

        /// <summary>
        /// Gets a value indicating whether the selected parameter can be deleted.
        /// </summary>
        public bool CanDelete
        {
          get
          {
            if (this.designParameters == null)
            {
              return false;
            }

            // Matches CanMoveUp except that row 0 is allowed, so any committed entry within the
            // bound list can be removed.
            return this.dataGrid?.CurrentCell != null
              && this.dataGrid.CurrentCell.RowIndex >= 0
              && this.dataGrid.CurrentCell.RowIndex < this.designParameters.Count
              && !this.designParameters[this.dataGrid.CurrentCell.RowIndex].IsNew;
          }
        }

        /// <summary>
        /// Gets the collection of edited parameter objects.
        /// </summary>
        /// <returns>The collection of parameter objects.</returns>
        public ICollection GetEntries() => this.GetParameter();
      }
    }

    #endregion
  }
}
