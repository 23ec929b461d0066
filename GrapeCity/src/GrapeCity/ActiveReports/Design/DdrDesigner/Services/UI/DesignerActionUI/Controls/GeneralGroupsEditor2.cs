/*
 * Edits one report grouping in a smart panel, with a name editor, a "Group on" list of group
 * expressions with a collection toolbar, a combo box that edits the selected expression, and
 * optional document map label and parent group editors. The list box mirrors the grouping's
 * GroupExpressions: each list item carries the expression wrapper as its value and the expression
 * text as its text. Edits made in the combo box or in the expression dialog are written back to
 * the wrapper and to the item text. Name, label, parent and expression-list changes raise
 * GroupingChanged. ResetGrouping swaps the bound grouping and rebinds every editor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class GeneralGroupsEditor2 : DesignerActionContainer, DesignerActionContainersFactory.IGroupsEditor, INonSortableCollectionWithAddEditor
	{
		/// <summary>
		/// When true, ValidateState accepts a grouping that has a name but no group expressions.
		/// </summary>
		private readonly bool _isDetail;
		private TypedValueEditor _typedValueName = null;
		private TypedValueEditor _typedValueDocumentMapLabel = null;
		private TypedValueEditor _typedValueParentGroup = null;
		private GroupingWrapper _grouping;
		private CollectionToolbar _expressionsToolbar = null;
		private ListBoxEx _expressionsListBox = null;
		private ComboBox _expressionsCombobox = null;
		private TableLayoutPanel _tableLayoutPanel;

		public event EventHandler GroupingNameChanged;
		public event CancelEventHandler GroupingNameChanging;
		public event EventHandler GroupingChanged;

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, bool isDetail) :
			this(serviceProvider, null, CommonSmartPanel.DocumentMapLabel, isDetail)
		{ }

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, string label) :
			this(serviceProvider, null, label, false)
		{ }

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail) :
			this(serviceProvider, grouping, CommonSmartPanel.DocumentMapLabel, isDetail)
		{ }

		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, string label, bool isDetail)
			: this(serviceProvider, grouping, label, isDetail, false, false)
		{ }

		/// <summary>
		/// The single hasNoParentGroup flag also suppresses the document map label editor.
		/// </summary>
		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool hasNoParentGroup)
			: this(serviceProvider, grouping, CommonSmartPanel.DocumentMapLabel, isDetail, hasNoParentGroup, hasNoParentGroup)
		{ }

		/// <summary>
		/// When the list loses focus with expressions present and an empty name, this name is
		/// written back into the name editor and the grouping.
		/// </summary>
		private string _initialGroupName = string.Empty;
		/// <summary>
		/// LostFocus on the combo box skips its write-back while this latch is closed, and the
		/// expression dialog is shown through ExecuteIfOpen.
		/// </summary>
		private readonly Latch _ignoreFocusLoss = new Latch();

		/// <summary>
		/// Creates a new GeneralGroup designer action panel.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="grouping">Grouping object.</param>
		/// <param name="label">Label name.</param>
		/// <param name="isDetail">Indicates whether detail category is to be added.</param>
		/// <param name="hasNoParentGroup">Indicates whether parent group editor should be created.</param>
		/// <param name="hasNoDocumentLabelProperty">Indicates whether document map label editor should be created.</param>
		public GeneralGroupsEditor2(IServiceProvider serviceProvider, GroupingWrapper grouping, string label, bool isDetail, bool hasNoParentGroup, bool hasNoDocumentLabelProperty) : base(serviceProvider, false)
		{
			// A null grouping is replaced by an empty wrapper so the editors and the list can bind
			// to something.
			if (grouping == null)
			{
				grouping = new GroupingWrapper();
			}
			_isDetail = isDetail;
			_grouping = grouping;
			// InitializeComponent must run before BindExpressionGrid, because it creates the list
			// box and combo box that binding fills and focuses.
			AttachedGroupExpressionsEvents();
			InitializeComponent(label, !hasNoDocumentLabelProperty, !hasNoParentGroup);
			BindExpressionGrid();
		}

		public void ResetGrouping(GroupingWrapper grouping)
		{
			// Unsubscribe from the old list first, so edits to the previous grouping's expressions
			// no longer raise GroupingChanged.
			DetachGroupExpressionsEvents();
			_grouping = grouping;
			AttachedGroupExpressionsEvents();
			// The fallback name becomes the new grouping's current name, replacing any value set
			// through SetInitialGroupName.
			_initialGroupName = _grouping.Name;
			if (_typedValueDocumentMapLabel != null)
				_typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, "Label");
			if (_typedValueParentGroup != null)
				_typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, "Parent");
			// The name editor is created unconditionally in InitializeComponent, so no null check
			// is needed here.
			_typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, "Name");
			BindExpressionGrid();
		}

		private void BindExpressionGrid()
		{
			try
			{
				// Rebuilds the list from scratch, with one item per expression in collection
				// order, so list indexes match GroupExpressions indexes.
				this._expressionsListBox.Items.Clear();
				_grouping.GroupExpressions.Cast<ExpressionInfoWrapper>()
					.Select(a => new ListItemEx(null, a.Expression, a))
					.ForEach(a => this._expressionsListBox.AddItem(a));
			}
			finally
			{
				// Runs even if filling fails, selecting the last item (index -1 on an empty list)
				// and focusing the combo box.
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

		private void InitializeComponent(string label, bool createTextboxLabelEditor, bool createParentGroupEditor)
		{
			_tableLayoutPanel = CreateTableLayout();
			_tableLayoutPanel.SuspendLayout();
			_typedValueName = CreateNameEditor();
			AddToTable(_typedValueName);
			AddToTable(CreateGroupOnControlGroup());

			var expLabel = new Label
			{
				Text = CommonSmartPanel.Expression,
				AutoSize = true,
			};

			var expEditorAssociatedGroup = new AssociatedControlGroup(expLabel, _expressionsCombobox, ServiceProvider)
			{
				Dock = DockStyle.Top
			};

			AddToTable(expEditorAssociatedGroup);

			if (createTextboxLabelEditor || createParentGroupEditor)
			{
				AddToTable(
					new ControlGroupHeadingLabel(ServiceProvider)
					{
						Text = MatrixSmartPanel.DocumentMapProperties,
						Dock = DockStyle.Top
					});
			}

			if (createTextboxLabelEditor)
			{
				_typedValueDocumentMapLabel = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label, _grouping, "Label")
				{
					Dock = DockStyle.Top
				};
				_typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
				AddToTable(_typedValueDocumentMapLabel, 1);
			}
			if (createParentGroupEditor)
			{
				_typedValueParentGroup = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ParentGroup, _grouping, "Parent")
				{
					Dock = DockStyle.Top
				};
				_typedValueParentGroup.ValueChanged += OnValueChanged;
				AddToTable(_typedValueParentGroup, 1);
			}

			this.Controls.Add(_tableLayoutPanel);
			_tableLayoutPanel.ResumeLayout(true);
		}

		public void SetInitialGroupName(string initGroupName)
		{
			_initialGroupName = initGroupName;
		}

		TypedValueEditor CreateNameEditor()
		{
			var nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Name, _grouping, nameof(GroupingWrapper.Name));
			nameEditor.ValueChanged += NameValueChanged;
			nameEditor.Validating += OnNameChanging;
			nameEditor.TabIndex = 0;
			nameEditor.Dock = DockStyle.Top;
			return nameEditor;
		}

		/// <summary>
		/// Adds the control at the next free cell of the two-column table and makes it span
		/// columnSpan columns.
		/// </summary>
		private void AddToTable(Control control, int columnSpan)
		{
			_tableLayoutPanel.Controls.Add(control);
			_tableLayoutPanel.SetColumnSpan(control, columnSpan);
		}

		/// <summary>
		/// Default span of 2 gives the control a full row.
		/// </summary>
		void AddToTable(Control control) => AddToTable(control, 2);

		private static TableLayoutPanel CreateTableLayout()
			=> new TableLayoutPanel
			{
				ColumnCount = 2,
				Dock = DockStyle.Fill,
				AutoSize = true,
				ColumnStyles = { new ColumnStyle(SizeType.Percent, 50), new ColumnStyle(SizeType.Percent, 50) },
				RowStyles = { new RowStyle(SizeType.Percent, 100), }
			};

		private AssociatedControlGroup CreateGroupOnControlGroup()
		{
			var label = new LabelEx(ServiceProvider, null)
			{
				Text = CommonSmartPanel.GroupOn,
				AutoSize = true,
				TabStop = false,
			};

			_expressionsListBox = new ListBoxEx(ServiceProvider, null);
			_expressionsListBox.DoubleClick += ExpressionsListDoubleClick;
			// Leaving the list triggers the name restore and validation in
			// OnExpressionListBoxChanged.
			_expressionsListBox.Leave += OnExpressionListBoxChanged;
			_expressionsListBox.SelectedIndexChanged += ExpressionSelectionChanged;

			_expressionsToolbar = new CollectionToolbar(this, string.Empty, ServiceProvider);

			var expressionListAssociatedGroup = new AssociatedControlGroup(_expressionsToolbar, _expressionsListBox, ServiceProvider);

			var groupOnAssociatedControlGroup = new AssociatedControlGroup(label, expressionListAssociatedGroup, ServiceProvider)
			{
				Dock = DockStyle.Top,
			};

			_expressionsCombobox = CreateExpressionEditingComboBox();

			return groupOnAssociatedControlGroup;
		}

		/// <summary>
		/// Opens the expression dialog seeded with the selected item's text. Only an OK with
		/// changed text writes the new expression into the wrapper. The item's value and text are
		/// then re-read from GroupExpressions at the same index, the list is redrawn, and the combo
		/// box is resynced.
		/// </summary>
		private void ExpressionsListDoubleClick(object sender, EventArgs e)
		{
			ExpressionForm expressionForm;
			IDesignerHost designerHost;

			if (_expressionsListBox.SelectedItem == null)
				return;

			var previousExpression = ((ListItemEx)_expressionsListBox.SelectedItem).Text;
			designerHost = this.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			expressionForm = new ExpressionForm(designerHost) { Expression = previousExpression };

			if ((designerHost.GetService(typeof(IUIService)) as IUIService).ShowDialog(expressionForm) == DialogResult.OK)
			{
				if (!string.Equals(previousExpression, expressionForm.Expression))
				{
					var selectedItem = (ListItemEx)_expressionsListBox.SelectedItem;
					((ExpressionInfoWrapper)selectedItem.Value).Expression = expressionForm.Expression;
					selectedItem.Value = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex];
					selectedItem.Text = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex].Expression;
					_expressionsListBox.Refresh();
					ExpressionSelectionChanged(null, null);
				}
			}
		}

		private ComboBox CreateExpressionEditingComboBox()
		{
			// Captured by the lambdas below and updated on each committed selection. It holds the
			// text to restore if the expression dialog is cancelled.
			string prevValue = string.Empty;
			var box = new ComboBoxEx(ServiceProvider, null)
			{
				DropDownStyle = ComboBoxStyle.DropDown,
				Dock = DockStyle.Top,
				Enabled = false
			};
			PopulateComboFromResources(box, ValueExpression);
			AppendFieldsListToCombo(box);
			// prevValue is read when the event fires, so the handler gets the last committed text.
			box.SelectedValueChanged += (a, b) => ExpressionComboSelectionChanged(prevValue);
			box.LostFocus += (a, b) =>
			{
				if (_ignoreFocusLoss.IsClosed)
				{
					return;
				}

				// Copies whatever text is in the combo box into the selected expression, so typed
				// edits are committed on focus loss.
				if (_expressionsListBox.SelectedItem != null)
				{
					var selectedItem = (ListItemEx)_expressionsListBox.SelectedItem;
					((ExpressionInfoWrapper)selectedItem.Value).Expression = box.Text;
					selectedItem.Value = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex];
					selectedItem.Text = _grouping.GroupExpressions[_expressionsListBox.SelectedIndex].Expression;
					_expressionsListBox.Refresh();
				}
			};
			box.SelectionChangeCommitted += (a, b) => prevValue = box.Text;
			return box;
		}

		/// <summary>
		/// Acts only when the chosen text equals the ValueExpression resource entry
		/// (case-insensitive), and opens the expression dialog seeded with prevValue. On OK, the
		/// result is added to the items if absent and then selected.
		/// </summary>
		private void ExpressionComboSelectionChanged(string prevValue)
		{
			string value = _expressionsCombobox.Text;
			if (string.Compare(value, CommonResources.ValueExpression, true) == 0)
			{
				_ignoreFocusLoss.ExecuteIfOpen(
				() =>
				{
					var exprForm = new ExpressionForm(this.ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost) { Expression = prevValue };
					if (exprForm.ShowDialog() == DialogResult.OK)
					{
						value = exprForm.Expression;
						if (!_expressionsCombobox.Items.Contains(value))
						{
							_expressionsCombobox.Items.Add(value);
						}
						_expressionsCombobox.SelectedItem = value;
					}
					else
					{
						// On cancel, the restore is posted with BeginInvoke, so it runs after the
						// current selection-change handling has finished.
						_expressionsCombobox.BeginInvoke(new Action(() =>
						{
							_expressionsCombobox.Text = prevValue;
							_expressionsCombobox.SelectAll();
						}));
					}
				});
			}
		}

		/// <summary>
		/// Enables the combo box only while an item is selected, and loads that item's expression
		/// into it.
		/// </summary>
		private void ExpressionSelectionChanged(object sender, EventArgs e)
		{
			_expressionsToolbar.UpdateButtonState();
			_expressionsCombobox.Enabled = _expressionsListBox.SelectedItem != null;
			if (_expressionsListBox.SelectedItem != null)
			{
				var selectedItem = (ListItemEx)_expressionsListBox.SelectedItem;
				_expressionsCombobox.Text = ((ExpressionInfoWrapper)selectedItem.Value).Expression;
			}
		}

		/// <summary>
		/// A name change raises both GroupingNameChanged and GroupingChanged, in that order.
		/// </summary>
		private void NameValueChanged(object sender, EventArgs e)
		{
			GroupingNameChanged?.Invoke(sender, e);
			OnGroupingChanged();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			this.GroupingChanged?.Invoke(this, new EventArgs());
		}

		private void AppendFieldsListToCombo(ComboBox box)
		{
			var fieldsCollection = ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(ServiceProvider);
			if (fieldsCollection == null)
			{
				return;
			}

			foreach (string field in fieldsCollection)
			{
				box.Items.Add(field);
			}
		}

		void OnExpressionListBoxChanged(object sender, EventArgs e)
		{
			// Example: an empty name with one expression and _initialGroupName "Group1" sets the
			// name to "Group1" in both the editor and the grouping.
			if (this.HasGroupExpression && _grouping.Name.Length == 0 && _initialGroupName.Length > 0)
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

			if (_typedValueParentGroup != null)
			{
				_typedValueParentGroup.ValueChanged -= OnValueChanged;
			}

			DetachGroupExpressionsEvents();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reports an error when expressions exist without a name, or, for a non-detail grouping,
		/// when a name exists without expressions. For example, non-detail with name "Group1" and
		/// zero expressions is an error. The check applies only while the list is enabled;
		/// otherwise the message is cleared.
		/// </summary>
		void ValidateState()
		{
			UserMessage msg = new UserMessage(MessageKind.None, string.Empty, _expressionsCombobox);

			if (this._expressionsListBox != null && this._expressionsListBox.Enabled)
			{
				if ((HasGroupExpression && _grouping.Name.Length == 0)
					|| (!_isDetail && _grouping.Name.Length > 0 && !HasGroupExpression))
				{
					msg = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidGrouping, this._expressionsListBox);
				}
			}

			UserMessageProvider.SetMessage(msg);
			// The name can be edited only once at least one group expression exists.
			_typedValueName.Enabled = HasGroupExpression;
		}

		bool HasGroupExpression => _grouping.GroupExpressions.Count > 0;

		/// <summary>
		/// Empty names pass; a non-empty name rejected by IsValidCLRIdentifier shows an error and
		/// cancels validation.
		/// </summary>
		private void OnNameChanging(object sender, CancelEventArgs e)
		{
			TypedValueEditor editor = (TypedValueEditor)sender;
			UserMessage msg = new UserMessage(MessageKind.None, string.Empty, editor);
			try
			{
				if (editor.Enabled)
				{
					// only validate if we're enabled
					if (!string.IsNullOrEmpty(editor.Value.ToString()) && !IsValidName(editor.Value.ToString()))
					{
						msg = new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidTableGroupName, editor);
						e.Cancel = true;
					}
				}
			}
			finally
			{
				// The finally block always posts a message (an empty one when valid) and forwards
				// the same CancelEventArgs, so GroupingNameChanging subscribers see the Cancel
				// decision.
				if (UserMessageProvider != null)
				{
					UserMessageProvider.SetMessage(msg);
				}

				GroupingNameChanging?.Invoke(sender, e);
			}
		}

		static bool IsValidName(string name)
		{
			return name.IsValidCLRIdentifier();
		}

		public void SetFocus()
		{
			// Selects the last expression; on an empty list the index is -1, which clears the
			// selection.
			_expressionsListBox.SelectedIndex = _expressionsListBox.Items.Count - 1;
			_expressionsCombobox.Select();
		}


		#region GroupsEditor members
		public void SetGridHeight(int height)
		{
		}
		#endregion

		#region Collection Editor members

		/// <summary>
		/// Removes the selected wrapper from GroupExpressions and its item from the list, keeping
		/// the two in step. The method assumes a selection, which CanDelete guarantees.
		/// </summary>
		public void Delete()
		{
			var selectedItem = (ListItemEx)_expressionsListBox.SelectedItem;
			_grouping.GroupExpressions.Remove((ExpressionInfoWrapper)selectedItem.Value);
			_expressionsListBox.Items.Remove(selectedItem);
		}

		/// <summary>
		/// Requires more than one item, so the last remaining group expression can never be
		/// deleted.
		/// </summary>
		public bool CanDelete => _expressionsListBox.SelectedItem != null && _expressionsListBox.Items.Count > 1;

		/// <summary>
		/// Returns an empty array; the entries are held by the list box and GroupExpressions.
		/// </summary>
		public ICollection GetEntries() => new object[] { };

		/// <summary>
		/// Any add, remove or change in GroupExpressions raises GroupingChanged.
		/// </summary>
		private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e) => OnGroupingChanged();
		#endregion

		#region Collection with Add Editor
		public event EventHandler ItemChanged;

		public void AddItem()
		{
			// AddNew creates the wrapper inside GroupExpressions, so it is appended at the same
			// index as the new list item.
			var expressionInfo = (ExpressionInfoWrapper)_grouping.GroupExpressions.AddNew();
			_expressionsListBox.AddItem(new ListItemEx(null, expressionInfo.Expression, expressionInfo));
			// Selecting the new item fires ExpressionSelectionChanged, which enables the combo box
			// and loads the new expression.
			_expressionsListBox.SelectedIndex = _expressionsListBox.Items.Count - 1;
			_expressionsCombobox.Select();
		}

		#endregion
	}
}
