/*
 * Edits one grouping in a WinForms smart panel: its name, its list of group expressions and, when
 * shown, its document map label and parent group. Every constructor funnels into the six-argument
 * one, which swaps a null grouping for a new one, subscribes to the expression list's ListChanged,
 * builds the table layout and then fills the list box from the grouping. Edits to the name, label,
 * parent or expression list raise GroupingChanged; name edits also raise GroupingNameChanged and
 * pass through validation that can cancel them. ResetGrouping moves the event subscription and all
 * editor bindings to another grouping, and Dispose unhooks every handler.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class GeneralGroupsEditor2 : DesignerActionContainer, IGroupsEditor, INonSortableCollectionWithAddEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
	{
		/// <summary>
		/// Raised after the name editor's value changes, with the editor as sender.
		/// </summary>
		public event EventHandler GroupingNameChanged;
		/// <summary>
		/// Raised from name validation after the editor sets its own Cancel flag, so subscribers
		/// can also cancel.
		/// </summary>
		public event CancelEventHandler GroupingNameChanging;
		/// <summary>
		/// Raised for any change to the grouping, always with this editor as sender.
		/// </summary>
		public event EventHandler GroupingChanged;

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, bool isDetail)
			: this(serviceProvider, null, CommonSmartPanel.DocumentMapLabel, isDetail)
		{
		}

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, string tabName)
			: this(serviceProvider, null, tabName, false)
		{
		}
		
		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail)
			: this(serviceProvider, grouping, CommonSmartPanel.DocumentMapLabel, isDetail)
		{
		}

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, string tabName, bool isDetail)
			:this(serviceProvider, grouping, tabName, isDetail, false, false)
		{ }

		/// <param name="hideDocumentMapProperties">Hides the "Document Map Label" and "Parent Group" editors</param>
		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool hideDocumentMapProperties)
			: this(serviceProvider, grouping, CommonSmartPanel.DocumentMapLabel, isDetail, hideDocumentMapProperties, hideDocumentMapProperties)
		{ }

		/// <summary>
		/// The two hide flags are inverted into show flags for InitializeComponent, so passing
		/// false for both shows both the label and parent editors.
		/// </summary>
		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, string tabName, bool isDetail, bool hideParentGroup, bool hideDocumentMapLabel)
			: base(serviceProvider, false)
		{
			_initialGroupName = string.Empty;
			_ignoreFocusLoss = new Latch();

			// A fresh GroupingWrapper stands in for a null argument, so later code can read
			// _grouping and its GroupExpressions without checks.
			if (grouping == null)
			{
				grouping = new GroupingWrapper();
 			}

			_isDetail = isDetail;
			_grouping = grouping;

			// Subscribing to ListChanged after _grouping is assigned, so the check inside that
			// method sees the grouping and a handler is attached here.
			AttachedGroupExpressionsEvents();

			// The editors are created against _grouping here, so it must already be assigned.
			InitializeComponent(tabName, !hideDocumentMapLabel, !hideParentGroup);

			BindExpressionGrid();
		}

		public void ResetGrouping(GroupingWrapper grouping)
		{
			// Detaching before the field changes matters: otherwise the old list keeps raising
			// GroupingChanged for a grouping this editor no longer shows.
			DetachGroupExpressionsEvents();
			_grouping = grouping;
			AttachedGroupExpressionsEvents();
			// The current name becomes the fallback that OnExpressionListBoxChanged restores when
			// the name is empty.
			_initialGroupName = _grouping.Name;
			// These editors exist only when their sections are shown, so they are checked for null
			// here.
			if (_typedValueDocumentMapLabel != null)
				_typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, "Label");
			if (_typedValueParentGroup != null)
				_typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, "Parent");
			_typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, "Name");

			BindExpressionGrid();
		}

		#region Data Access Helper Functions

		/// <summary>
		/// Rebuilds the list box with one ListItemEx per group expression, showing the expression
		/// text and holding the wrapper as its value. List index therefore equals collection index,
		/// which the double-click handler relies on. The finally block selects the last row even if
		/// building fails; with no expressions that index is -1, which clears the selection.
		/// </summary>
		private void BindExpressionGrid()
		{
			try
			{
				_expressionsListBox.Items.Clear();
				foreach (var item in _grouping.GroupExpressions.Cast<ExpressionInfoWrapper>().Select(x => new ListItemEx(null, x.Expression, x)))
					_expressionsListBox.AddItem(item);
			}
			finally
			{
				SetFocus();
			}
		}

		private void AttachedGroupExpressionsEvents()
		{
			if (_grouping != null)
			{
				if (_grouping.GroupExpressions != null)
				{
					_grouping.GroupExpressions.ListChanged += OnGroupExpressionsChanged;
				}
			}
		}

		private void DetachGroupExpressionsEvents()
		{
			if (_grouping != null)
			{
				if (_grouping.GroupExpressions != null)
				{
					_grouping.GroupExpressions.ListChanged -= OnGroupExpressionsChanged;
				}
			}
		}

		#endregion

		#region

		/// <summary>
		/// Rows are filled in add order across two columns: name, group-on controls and expression
		/// picker each span both columns. The label and parent editors span one column each, so
		/// when both are shown they sit side by side under one heading. The heading is added when
		/// either of them is shown.
		/// </summary>
		private void InitializeComponent(string tabName, bool showDocumentMapLabel, bool showParentGroup)
		{
			_tableLayoutPanel = CreateTableLayout();
			_tableLayoutPanel.SuspendLayout();

			_typedValueName = CreateNameEditor();
			AddToTable(_typedValueName);
			AddToTable(CreateGroupOnControlGroup());

			var expressionLabel = new Label() { Text = CommonSmartPanel.Expression, AutoSize = true };
			var associatedGroup = new AssociatedControlGroup(expressionLabel, _expressionsCombobox, ServiceProvider) { Dock = DockStyle.Fill};
			var expressionGroup = associatedGroup;
			AddToTable(expressionGroup);

			if (showDocumentMapLabel || showParentGroup)
			{
				var label = new ControlGroupHeadingLabel(ServiceProvider)
				{
					Text = MatrixSmartPanel.DocumentMapProperties,
					Dock = DockStyle.Fill
				};
				AddToTable(label);
			}

			if (showDocumentMapLabel)
			{
				_typedValueDocumentMapLabel = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.LabelAbove,
					tabName,
					_grouping,
					"Label") { Dock = DockStyle.Fill };
				_typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
				AddToTable(_typedValueDocumentMapLabel, 1);
			}

			if (showParentGroup)
			{
				_typedValueParentGroup = new TypedValueEditor(
					ServiceProvider,
					LayoutStyle.LabelAbove,
					CommonSmartPanel.ParentGroup,
					_grouping,
					"Parent") { Dock = DockStyle.Fill };
				_typedValueParentGroup.ValueChanged += OnValueChanged;
				AddToTable(_typedValueParentGroup, 1);
			}

			Controls.Add(_tableLayoutPanel);
			_tableLayoutPanel.ResumeLayout(true);
		}

		public void SetInitialGroupName(string initialGroupName)
		{
			_initialGroupName = initialGroupName;
		}

		private TypedValueEditor CreateNameEditor()
		{
			var typedValueEditor = new TypedValueEditor(
							ServiceProvider,
							LayoutStyle.LabelAbove,
							CommonSmartPanel.Name,
							_grouping,
							"Name");
			typedValueEditor.ValueChanged += NameValueChanged;
			typedValueEditor.Validating += OnNameChanging;
			typedValueEditor.TabIndex = 0;
			typedValueEditor.Dock = DockStyle.Fill;
			return typedValueEditor;
		}

		/// <summary>
		/// Controls flow into the next free cell, so a span of 2 fills a whole row.
		/// </summary>
		private void AddToTable(Control value, int columnSpan)
		{
			_tableLayoutPanel.Controls.Add(value);
			_tableLayoutPanel.SetColumnSpan(value, columnSpan);
		}

		private void AddToTable(Control value)
		{
			AddToTable(value, 2);
		}


		/// <summary>
		/// Two equal 50 percent columns let the one-column editors split the width evenly.
		/// </summary>
		private static TableLayoutPanel CreateTableLayout()
		{
			var result = new TableLayoutPanel();
			result.ColumnCount = 2;
			result.Dock = DockStyle.Top;
			result.AutoSize = true;
			result.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			result.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			result.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

			return result;
		}

		/// <summary>
		/// Opens the expression dialog for the selected row and writes back only when the user
		/// confirms and the text changed. The item's value and text are then re-read from
		/// GroupExpressions at the list box index. ExpressionSelectionChanged then copies the new
		/// text into the combo box.
		/// </summary>
		private void ExpressionsListDoubleClick(object sender, EventArgs e)
		{
			if (_expressionsListBox.SelectedItem == null) return;
			var expr = ((ListItemEx)_expressionsListBox.SelectedItem).Text;
			var host = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			ExpressionForm form = new ExpressionForm(host);
			form.Expression = expr;

			IUIService uiService = host.GetService(typeof(IUIService)) as IUIService;
			if (uiService.ShowDialog(form) == DialogResult.OK)
			{
				if (string.Equals(expr, form.Expression) == false)
					{
					ListItemEx li = (ListItemEx)_expressionsListBox.SelectedItem;
					((ExpressionInfoWrapper)li.Value).Expression = form.Expression;
					li.Value = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex];
					li.Text = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex].Expression;
					_expressionsListBox.Refresh();
					ExpressionSelectionChanged(null, null);
				}
			}
		}

		private void ExpressionComboSelectionChanged(string prevValue)
		{
			string value = _expressionsCombobox.Text;
			// Choosing the combo's expression entry (compared case-insensitively) opens the
			// expression dialog seeded with the previous value instead of storing the entry's
			// text.
			if (string.Compare(value, CommonResources.ValueExpression, true) == 0)
			{
				_ignoreFocusLoss.ExecuteIfOpen(() =>
				{
					var form = new ExpressionForm(ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost)
					{ Expression = prevValue };
					if (form.ShowDialog() == DialogResult.OK)
					{
						value = form.Expression;
						// A new expression is added to the items once, so repeated edits don't
						// duplicate entries.
						if (!_expressionsCombobox.Items.Contains(value))
							_expressionsCombobox.Items.Add(value);
						_expressionsCombobox.SelectedItem = value;
					}
					else
					{
						// Restoring the text through BeginInvoke defers it until the current
						// selection-change handling has finished.
						_expressionsCombobox.BeginInvoke((Action)(() =>
						{
							_expressionsCombobox.Text = prevValue;
							_expressionsCombobox.SelectAll();
						}));
					}
				});
			}
		}

		private void ExpressionSelectionChanged(object sender, EventArgs e)
		{
			_expressionsToolbar.UpdateButtonState();
			// The combo box edits the selected row, so it is disabled when nothing is selected.
			_expressionsCombobox.Enabled = _expressionsListBox.SelectedItem != null;
			if (_expressionsListBox.SelectedItem != null)
			{
				ListItemEx li = (ListItemEx)_expressionsListBox.SelectedItem;
				_expressionsCombobox.Text = ((ExpressionInfoWrapper)li.Value).Expression;
			}
		}

		private void NameValueChanged(object sender, EventArgs e)
		{
			if (GroupingNameChanged != null)
			{
				GroupingNameChanged(sender, e);
			}
			OnGroupingChanged();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			if (GroupingChanged != null)
			{
				GroupingChanged(this, new EventArgs());
			}
		}

		private void AppendFieldsListToCombo(ComboBox box)
		{
			var colFields =
				DesignerHelper.GetFieldsForSelectedComponentsDataSet(ServiceProvider);

			// When no field list is available, the combo box is left as it was.
			if (colFields == null)
				return;
			foreach (string s in colFields)
			{
				box.Items.Add(s);
			}
		}

		private void OnExpressionListBoxChanged(object sender, EventArgs e)
		{
			// When an expression exists, the name is empty and a fallback name is known, the
			// fallback is put back. For example, with "Group1" as the initial name and the name
			// cleared, the next list change sets both the editor and the grouping back to
			// "Group1".
			if (HasGroupExpression && _grouping.Name.Length == 0 && _initialGroupName.Length > 0)
			{
				_typedValueName.Value = _initialGroupName;
				_grouping.Name = _initialGroupName;
			}

			OnGroupingChanged();
			ValidateState();
		}

		protected override void Dispose(bool disposing)
		{
			if (_typedValueName != null)
			{
				_typedValueName.ValueChanged -= NameValueChanged;
				_typedValueName.Validating -= OnNameChanging;
			}
			if (_typedValueDocumentMapLabel != null)
			{
				_typedValueDocumentMapLabel.ValueChanged -= OnValueChanged;
			}

			if(_typedValueParentGroup != null)
			{
				_typedValueParentGroup.ValueChanged -= OnValueChanged;
			}

			DetachGroupExpressionsEvents();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Two states are errors: expressions with no name, or, for non-detail groupings, a name
		/// with no expressions. Detail groupings may therefore be named without expressions. When
		/// neither holds, the message is cleared. The name editor is enabled only while expressions
		/// exist.
		/// </summary>
		private void ValidateState()
		{
			UserMessage msg = new UserMessage(MessageKind.None, string.Empty, _expressionsCombobox);

			if ((_expressionsListBox != null) && _expressionsListBox.Enabled)
			{
				if ((HasGroupExpression && (_grouping.Name.Length == 0)) ||
					(!_isDetail && (_grouping.Name.Length > 0) && !HasGroupExpression))
				{
					msg = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidGrouping, _expressionsListBox);
				}
			}
			
			UserMessageProvider.SetMessage(msg);
			_typedValueName.Enabled = HasGroupExpression;
		}

		private bool HasGroupExpression
		{
			get { return _grouping.GroupExpressions.Count > 0; }
		}

		/// <summary>
		/// An empty name or a disabled editor is accepted. Otherwise the name must pass
		/// IsValidName, or the edit is cancelled with an error message. The finally block posts the
		/// message and raises GroupingNameChanging even if reading the value throws.
		/// </summary>
		private void OnNameChanging(object sender, CancelEventArgs e)
		{
			TypedValueEditor box = (TypedValueEditor)sender;
			UserMessage msg = new UserMessage(MessageKind.None, string.Empty, box);

			try
			{
				string value = box.Value.ToString();
				if (box.Enabled && !String.IsNullOrEmpty(value) && !IsValidName(value))
				{
					msg = new UserMessage(MessageKind.Error,
						string.Format(CommonSmartPanel.InvalidGeneralGroupName, value), box);
					e.Cancel = true;
				}
			}
			finally
			{
				if (UserMessageProvider != null)
				{
					UserMessageProvider.SetMessage(msg);
				}

				if (GroupingNameChanging != null)
				{
					GroupingNameChanging(sender, e);
				}
			}
		}

		private static bool IsValidName(string name)
		{
			return DesignerHelper.IsValidCLRIdentifier(name);
		}

		private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
		{
			OnGroupingChanged();
		}

		#endregion

		/// <summary>
		/// Selects the last expression (index -1 when the list is empty) and moves focus to the
		/// combo box.
		/// </summary>
		public void SetFocus()
		{
			_expressionsListBox.SelectedIndex = _expressionsListBox.Items.Count - 1;
			_expressionsCombobox.Select();
		}

		public void SetGridHeight(int height)
		{
		}

		/// <summary>
		/// Removes the selected expression from both the grouping and the list box, so their
		/// indexes stay aligned. Callers must check CanDelete first, because the selection is not
		/// checked for null here.
		/// </summary>
		public void Delete()
		{
			ListItemEx selectedItem = (ListItemEx)_expressionsListBox.SelectedItem;
			_grouping.GroupExpressions.Remove((ExpressionInfoWrapper)selectedItem.Value);
			_expressionsListBox.Items.Remove(selectedItem);
		}

		/// <summary>
		/// At least one expression must always remain, so deletion is refused when only one row is
		/// left.
		/// </summary>
		public bool CanDelete { get { return _expressionsListBox.SelectedItem != null && _expressionsListBox.Items.Count > 1; } }

		public ICollection GetEntries()
		{
			return new object[0];
		}

		public event EventHandler ItemChanged;

		/// <summary>
		/// Adds a blank expression to the grouping, mirrors it as the last list row and selects it
		/// for editing.
		/// </summary>
		public void AddItem()
		{
			var item = (ExpressionInfoWrapper)_grouping.GroupExpressions.AddNew();
			_expressionsListBox.AddItem(new ListItemEx(null, item.Expression, item));
			_expressionsListBox.SelectedIndex = _expressionsListBox.Items.Count - 1;
			_expressionsCombobox.Select();
		}
	}
}
