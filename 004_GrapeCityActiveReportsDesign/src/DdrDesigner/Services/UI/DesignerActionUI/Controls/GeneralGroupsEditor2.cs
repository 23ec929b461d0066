/*
 * Edits one report grouping: its name, its list of group-on expressions, and optionally a document
 * map label and parent group. Every constructor funnels into the last one, which subscribes to the
 * grouping's expression list, builds a two-column table of editors, and then fills the list box
 * from the grouping's expressions. Each list box item carries its ExpressionInfoWrapper as its
 * value. The combo box and the double-click dialog write edits back through that wrapper and then
 * re-read the item text. Changes to the name, label, parent or expression list raise
 * GroupingChanged, and name validation can cancel the edit and raises GroupingNameChanging.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using PanelResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using DesignResources = GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
  /// <summary>
  /// Besides being a panel, the editor implements the collection-editor interface (AddItem, Delete,
  /// CanDelete), and it passes itself to the CollectionToolbar it creates.
  /// </summary>
  internal class GeneralGroupsEditor2 : DesignerActionContainer, DesignerActionContainersFactory.IGroupsEditor, INonSortableCollectionWithAddEditor
  {
    public event EventHandler GroupingNameChanged;
    public event CancelEventHandler GroupingNameChanging;
    public event EventHandler GroupingChanged;

    private readonly bool _isDetail;
    /// <summary>
    /// Name restored when the list box loses focus with expressions present but an empty name. It
    /// is set by SetInitialGroupName or by ResetGrouping.
    /// </summary>
    private string _initialGroupName = string.Empty;
    private TypedValueEditor _typedValueName;
    private TypedValueEditor _typedValueDocumentMapLabel;
    private TypedValueEditor _typedValueParentGroup;
    private GroupingWrapper _grouping;
    private CollectionToolbar _expressionsToolbar;
    private ListBoxEx _expressionsListBox;
    private ComboBox _expressionsCombobox;
    /// <summary>
    /// The combo box's LostFocus handler does nothing while this latch is closed.
    /// ExpressionComboSelectionChanged runs the expression dialog through it.
    /// </summary>
    private readonly Latch _ignoreFocusLoss = new();
    private TableLayoutPanel _tableLayoutPanel;

    public GeneralGroupsEditor2(IServiceProvider serviceProvider, bool isDetail) : this(serviceProvider, null, PanelResources.Common.DocumentMapLabel, isDetail)
    {
    }

    public GeneralGroupsEditor2(IServiceProvider serviceProvider, string labelCaption)
      : this(serviceProvider, null, labelCaption, false)
    {
    }

    public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail)
      : this(serviceProvider, grouping, PanelResources.Common.DocumentMapLabel, isDetail)
    {
    }

    public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, string labelCaption, bool isDetail)
      : this(serviceProvider, grouping, labelCaption, isDetail, false, false)    
      {
    }

    /// <summary>
    /// One flag hides both the parent group editor and the document map label editor.
    /// </summary>
    public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool excludeParentGroupAndMapLabel)
      : this(serviceProvider, grouping, PanelResources.Common.DocumentMapLabel, isDetail, excludeParentGroupAndMapLabel, excludeParentGroupAndMapLabel)
    {
    }


    /// <summary>
    /// A null grouping is replaced by an empty GroupingWrapper, so later code can dereference
    /// _grouping without checks. BindExpressionGrid must run after InitializeComponent, because it
    /// uses the list box and combo box created there.
    /// </summary>
    public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, string labelCaption, 
      bool isDetail, bool excludeParentGroup, bool excludeMapLabel) : base(serviceProvider, false)
    {
      if (grouping == null)
        grouping = new GroupingWrapper();
      _isDetail = isDetail;
      _grouping = grouping;
      AttachedGroupExpressionsEvents();
      InitializeComponent(labelCaption, !excludeMapLabel, !excludeParentGroup);
      BindExpressionGrid();
    }

    public void ResetGrouping(GroupingWrapper grouping)
    {
      // Handlers are moved to the new grouping's expression list, so the old grouping no longer
      // raises GroupingChanged here. The document map label and parent group editors are rebound
      // only if they were created.
      DetachGroupExpressionsEvents();
      _grouping = grouping;
      AttachedGroupExpressionsEvents();

      _initialGroupName = _grouping.Name;

      if (_typedValueDocumentMapLabel != null)
        _typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, "Label");
      if (_typedValueParentGroup != null)
        _typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, "Parent");
      // The name editor is always created by InitializeComponent, so unlike the two editors above
      // it needs no null check.
      _typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, "Name");

      BindExpressionGrid();
    }

    /// <summary>
    /// Rebuilds the list box from scratch, one item per wrapper in grouping order, with the
    /// expression as text. This keeps list box indexes equal to GroupExpressions indexes, which the
    /// edit handlers rely on.
    /// </summary>
    private void BindExpressionGrid()
    {
      try
      {
        _expressionsListBox.Items.Clear();
        _grouping.GroupExpressions.Cast<ExpressionInfoWrapper>()
          .Select(eiw => new ListItemEx(null, (string)eiw.Expression, eiw))
          .ForEach(lie => _expressionsListBox.AddItem(lie));
      }
      finally
      {
        // Runs even if building the list fails. It selects the last expression and focuses the
        // combo box.
        SetFocus();
      }
    }

    /// <summary>
    /// The grouping and its expression list are each null-checked, so a missing list simply leaves
    /// the editor unsubscribed.
    /// </summary>
    private void AttachedGroupExpressionsEvents()
    {
      if (_grouping != null)
      {
        if (_grouping.GroupExpressions != null)
          _grouping.GroupExpressions.ListChanged += OnGroupExpressionsChanged;
      }
    }

    private void DetachGroupExpressionsEvents()
    {
      if (_grouping != null)
      {
        if (_grouping.GroupExpressions != null)
          _grouping.GroupExpressions.ListChanged -= OnGroupExpressionsChanged;
      }
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (_typedValueName != null)
      {
        // Removing a freshly created delegate works because delegates compare equal by target and
        // method.
        _typedValueName.ValueChanged -= new EventHandler(NameValueChanged);
        _typedValueName.Validating -= new CancelEventHandler(OnNameChanging);
      }
      if (_typedValueDocumentMapLabel != null)
      {
        _typedValueDocumentMapLabel.ValueChanged -= new EventHandler(OnValueChanged);
      }
      if (_typedValueParentGroup != null)
      {
        _typedValueParentGroup.ValueChanged -= new EventHandler(OnValueChanged);
      }
      DetachGroupExpressionsEvents();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Adds rows in order: name, group-on list with toolbar, expression combo, then the optional
    /// heading, label and parent editors. The group-on row must be added before the combo row,
    /// because CreateGroupOnControlGroup is what assigns _expressionsCombobox. The optional editors
    /// span one column each, so they share a row in the two 50% columns. The heading appears only
    /// if at least one of them is shown.
    /// </summary>
    private void InitializeComponent(string labelCaption, bool showMapLabel, bool showParentEditor)
    {
      _tableLayoutPanel = CreateTableLayout();
      _tableLayoutPanel.SuspendLayout();

      _typedValueName = CreateNameEditor();
      AddToTable(_typedValueName);

      AddToTable(CreateGroupOnControlGroup());
      var ag = new AssociatedControlGroup(new Label()
      {
        Text = PanelResources.Common.Expression,
        AutoSize = true
      }, _expressionsCombobox, ServiceProvider)
      {
        Dock = DockStyle.Fill
      };

      AddToTable(ag);


      if (showMapLabel || showParentEditor)
        AddToTable(new ControlGroupHeadingLabel(ServiceProvider)
        {
          Text = PanelResources.Matrix.DocumentMapProperties,
          Dock = DockStyle.Fill
        });


      if (showMapLabel)
      {
        _typedValueDocumentMapLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, labelCaption, _grouping, "Label") { Dock = DockStyle.Fill };
        _typedValueDocumentMapLabel.ValueChanged += new EventHandler(OnValueChanged);
        AddToTable(_typedValueDocumentMapLabel, 1);
      }

      if (showParentEditor)
      {
        _typedValueParentGroup = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PanelResources.Common.ParentGroup, _grouping, "Parent") { Dock = DockStyle.Fill };
        _typedValueParentGroup.ValueChanged += new EventHandler(OnValueChanged);
        AddToTable(_typedValueParentGroup, 1);
      }

      Controls.Add(_tableLayoutPanel);
      _tableLayoutPanel.ResumeLayout(true);
    }

    public void SetInitialGroupName(string name)
    {
      _initialGroupName = name;
    }

    private TypedValueEditor CreateNameEditor()
    {
      var typedValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, PanelResources.Common.Name, _grouping, "Name");
      typedValueEditor.ValueChanged += new EventHandler(NameValueChanged);
      typedValueEditor.Validating += new CancelEventHandler(OnNameChanging);
      typedValueEditor.TabIndex = 0;
      typedValueEditor.Dock = DockStyle.Fill;
      return typedValueEditor;
    }

    /// <summary>
    /// The second argument is the column span; the one-argument overload spans both columns.
    /// </summary>
    private void AddToTable(Control c, int value)
    {
      _tableLayoutPanel.Controls.Add(c);
      _tableLayoutPanel.SetColumnSpan(c, value);
    }
    private void AddToTable(Control c)
    {
      AddToTable(c, 2);
    }

    private static TableLayoutPanel CreateTableLayout()
    {
      var result = new TableLayoutPanel()
      {
        ColumnCount = 2,
        Dock = DockStyle.Top,
        AutoSize = true,
        ColumnStyles =
        {
          new ColumnStyle(SizeType.Percent, 50f),
          new ColumnStyle(SizeType.Percent, 50f)
        }
      };

      result.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

      return result;
    }


    /// <summary>
    /// Returns the label plus the toolbar and list box group. As a side effect it also creates the
    /// expression combo box, which the caller places in its own row.
    /// </summary>
    private AssociatedControlGroup CreateGroupOnControlGroup()
    {
      var lb = new LabelEx(ServiceProvider, null)
      {
        Text = PanelResources.Common.GroupOn,
        AutoSize = true
      };
      lb.TabStop = false;
      _expressionsListBox = new ListBoxEx(ServiceProvider, null);
      _expressionsListBox.DoubleClick += new EventHandler(ExpressionsListDoubleClick);
      // Leaving the list box triggers name restoration and grouping validation.
      _expressionsListBox.Leave += new EventHandler(OnExpressionListBoxChanged);
      _expressionsListBox.SelectedIndexChanged += new EventHandler(ExpressionSelectionChanged);

      _expressionsToolbar = new CollectionToolbar(this, string.Empty, ServiceProvider);

      var rightpart = new AssociatedControlGroup(
        _expressionsToolbar,
        _expressionsListBox,
        ServiceProvider);

      var ag = new AssociatedControlGroup(
        lb,
        rightpart,
        ServiceProvider) { Dock = DockStyle.Fill };

      _expressionsCombobox = CreateExpressionEditingComboBox();

      return ag;
    }

    /// <summary>
    /// Opens the expression dialog on the selected item's text through IUIService. It writes back
    /// only when the user confirms and the text actually changed.
    /// </summary>
    private void ExpressionsListDoubleClick(object sender, EventArgs e)
    {
      if (_expressionsListBox.SelectedItem == null)
        return;
      var expr = ((ListItemEx)_expressionsListBox.SelectedItem).Text;

      var designerHost = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
      var exprDlg = new ExpressionForm(designerHost)
      {
        Expression = expr
      };

      if ((designerHost.GetService(typeof(IUIService)) as IUIService).ShowDialog(exprDlg) == DialogResult.OK)
      {
        if (!string.Equals(expr, exprDlg.Expression))
        {
          var item = (ListItemEx)_expressionsListBox.SelectedItem;
          ((ExpressionInfoWrapper)item.Value).Expression = exprDlg.Expression;
          // Re-reads the wrapper and text from the grouping at the selected index. This is correct
          // only while list box order matches GroupExpressions order.
          item.Value = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex];
          item.Text = (string)_grouping.GroupExpressions[_expressionsListBox.SelectedIndex].Expression;
          _expressionsListBox.Refresh();
          // Copies the new expression into the combo box and refreshes the toolbar state.
          ExpressionSelectionChanged(null, null);
        }
      }
    }

    /// <summary>
    /// The combo box stays disabled until an expression is selected. Its items are the
    /// resource-based entries followed by the dataset's field names. prevValue is shared by the
    /// lambdas below and holds the text from the last committed selection.
    /// </summary>
    private ComboBox CreateExpressionEditingComboBox()
    {
      string prevValue = string.Empty;
      var box = new ComboBoxEx(ServiceProvider, null)
      {
        DropDownStyle = ComboBoxStyle.DropDown,
        Dock = DockStyle.Fill,
        Enabled = false
      };

      PopulateComboFromResources(box, DesignResources.Resources.ValueExpression);
      AppendFieldsListToCombo(box);
      box.SelectedValueChanged += (a, b) =>
        {
          ExpressionComboSelectionChanged(prevValue);
        };

      box.LostFocus += (a, b) =>
        {
          // Skipped while the dialog opened from the combo box is running.
          if (_ignoreFocusLoss.IsClosed) return;
          if (_expressionsListBox.SelectedItem != null)
          {
            var item = (ListItemEx)_expressionsListBox.SelectedItem;
            ((ExpressionInfoWrapper)item.Value).Expression = box.Text;
            item.Value = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex];
            item.Text = (string)_grouping.GroupExpressions[_expressionsListBox.SelectedIndex].Expression;
            _expressionsListBox.Refresh();

          }
        };


      box.SelectionChangeCommitted += (a, b) => prevValue = box.Text;

      return box;
    }

    /// <summary>
    /// Acts only when the chosen text matches the ValueExpression resource, ignoring case. That
    /// entry opens the dialog seeded with prevValue.
    /// </summary>
    private void ExpressionComboSelectionChanged(string prevValue)
    {
      string value = _expressionsCombobox.Text;
      if (string.Compare(value, Design.Resources.CommonResources.ValueExpression, true) == 0)
      {
        _ignoreFocusLoss.ExecuteIfOpen(() =>
          {
            var exprDlg = new ExpressionForm(ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
            exprDlg.Expression = prevValue;
            if (exprDlg.ShowDialog(this) == DialogResult.OK)
            {
              value = exprDlg.Expression;
              // A confirmed expression is added to the items once, so repeating it doesn't
              // duplicate entries, and is then selected.
              if (!_expressionsCombobox.Items.Contains(value))
                _expressionsCombobox.Items.Add(value);
              _expressionsCombobox.SelectedItem = value;
            }
            else
              _expressionsCombobox.BeginInvoke(new Action(() =>
                      {
                        _expressionsCombobox.Text = prevValue;
                        _expressionsCombobox.SelectAll();
                      }));
          });
      }
    }

    private void ExpressionSelectionChanged(object sender, EventArgs e)
    {
      _expressionsToolbar.UpdateButtonState();
      // With no selection, the combo box is disabled and keeps its last text.
      _expressionsCombobox.Enabled = _expressionsListBox.SelectedItem != null;
      if (_expressionsListBox.SelectedItem != null)
      {
        var item = (ListItemEx)_expressionsListBox.SelectedItem;
        _expressionsCombobox.Text = (string)((ExpressionInfoWrapper)item.Value).Expression;
      }
    }

    /// <summary>
    /// A name change raises GroupingNameChanged first and then GroupingChanged.
    /// </summary>
    private void NameValueChanged(object sender, EventArgs e)
    {
      if (GroupingNameChanged != null)
        GroupingNameChanged(sender, e);
      OnGroupingChanged();
    }

    private void OnValueChanged(object sender, EventArgs e)
    {
      OnGroupingChanged();
    }

    private void OnGroupingChanged()
    {
      if (GroupingChanged != null)
        GroupingChanged(this, new EventArgs());
    }

    private void AppendFieldsListToCombo(ComboBox cbx)
    {
      StringCollection fieldsList = DesignerUtilities.GetFieldsForSelectedComponentsDataSet(ServiceProvider);
      if (fieldsList == null)
        return;
      foreach (var itm in fieldsList)
        cbx.Items.Add(itm);
    }

    private void OnExpressionListBoxChanged(object sender, EventArgs e)
    {
      // Restores the remembered name only if expressions exist, the name is empty, and a
      // remembered name is not empty. For example, with an initial name "Group1" and a cleared
      // name, adding an expression and leaving the list restores "Group1".
      if (HasGroupExpression && _grouping.Name.Length == 0 && _initialGroupName.Length > 0)
      {
        _typedValueName.Value = _initialGroupName;
        _grouping.Name = _initialGroupName;
      }
      OnGroupingChanged();
      ValidateState();
    }

    /// <summary>
    /// Builds a "no message" value aimed at the combo box. It is replaced by an error only while
    /// the list box is enabled and the grouping is inconsistent, so a consistent state clears any
    /// earlier error.
    /// </summary>
    private void ValidateState()
    {
      var um = new UserMessage(MessageKind.None, string.Empty, _expressionsCombobox);
      if (_expressionsListBox != null && _expressionsListBox.Enabled)
      {
        // The error applies when expressions exist without a name, or when a non-detail grouping
        // has a name but no expressions. For example, a non-detail grouping named "G1" with zero
        // expressions is an error, while a detail grouping in the same state is not.
        if ((HasGroupExpression && _grouping.Name.Length == 0) ||
            (!_isDetail && _grouping.Name.Length > 0 && !HasGroupExpression))
          um = new UserMessage(MessageKind.Error, Design.Resources.SmartPanels.Common.InvalidGrouping,
            _expressionsListBox);
      }
      UserMessageProvider.SetMessage(um);
      // The name can be edited only while at least one group expression exists.
      _typedValueName.Enabled = HasGroupExpression;
    }

    private bool HasGroupExpression => _grouping.GroupExpressions.Count > 0;

    /// <summary>
    /// An empty name or a disabled editor passes. Any other text must be a valid CLR identifier, or
    /// the Validating event is cancelled.
    /// </summary>
    private void OnNameChanging(object sender, CancelEventArgs e)
    {
      TypedValueEditor te = (TypedValueEditor)sender;
      UserMessage um = new UserMessage(MessageKind.None, string.Empty, te);
      try
      {
        string len = te.Value.ToString();
        if (te.Enabled && !string.IsNullOrEmpty(len))
        {
          if (!IsValidName(len))
          {
            um = new UserMessage(MessageKind.Error, string.Format(Design.Resources.SmartPanels.Common.InvalidGeneralGroupName, len), te);
            e.Cancel = true;
          }
        }
      }
      finally
      {
        // The message is always set, which also clears it when the name is valid. Subscribers then
        // receive the same CancelEventArgs, so they see and can change e.Cancel.
        if (UserMessageProvider != null)
          UserMessageProvider.SetMessage(um);
        GroupingNameChanging?.Invoke(sender, e);
      }
    }

    private static bool IsValidName(string name)
    {
      return DesignerUtilities.IsValidCLRIdentifier(name);
    }

    private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
    {
      OnGroupingChanged();
    }

    public void SetFocus()
    {
      // With an empty list this sets -1, which clears the selection. Otherwise the selection
      // change updates the combo box and toolbar.
      _expressionsListBox.SelectedIndex = _expressionsListBox.Items.Count - 1;
      _expressionsCombobox.Select();
    }

    public void SetGridHeight(int height)
    {
    }

    /// <summary>
    /// Removes the selected expression from both the grouping and the list box, keeping their
    /// indexes aligned. There must be a selection, which CanDelete checks.
    /// </summary>
    public void Delete()
    {
      ListItemEx currSelItem = (ListItemEx)_expressionsListBox.SelectedItem;
      _grouping.GroupExpressions.Remove((ExpressionInfoWrapper)currSelItem.Value);
      _expressionsListBox.Items.Remove(currSelItem);
    }

    /// <summary>
    /// Needs at least two items, so the last remaining expression can't be deleted.
    /// </summary>
    public bool CanDelete => _expressionsListBox.SelectedItem != null && _expressionsListBox.Items.Count > 1;

    public System.Collections.ICollection GetEntries()
    {
      return Array.Empty<object>();
    }

    public event EventHandler ItemChanged;

    /// <summary>
    /// Appends the wrapper returned by AddNew as a new last item, selects it, and focuses the combo
    /// box so the new expression can be typed.
    /// </summary>
    public void AddItem()
    {
      ExpressionInfoWrapper newItem = (ExpressionInfoWrapper)_grouping.GroupExpressions.AddNew();
      _expressionsListBox.AddItem(new ListItemEx(null, (string)newItem.Expression, newItem));
      _expressionsListBox.SelectedIndex = _expressionsListBox.Items.Count - 1;
      _expressionsCombobox.Select();
    }

  }
}
