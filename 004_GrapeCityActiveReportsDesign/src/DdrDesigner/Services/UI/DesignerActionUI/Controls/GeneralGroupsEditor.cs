/*
 * A smart panel container that edits a GroupingWrapper: its name, a grid of group-on expressions,
 * optional document map label and parent group editors, and an enabled editor that is added only
 * when the grouping supports it. The shorter constructors chain to the full one, which builds the
 * controls and binds the grid. ResetGrouping moves the expression ListChanged subscription to a
 * new wrapper and rebinds every editor. Edits to the name, label, parent or expression list raise
 * GroupingChanged, and name edits also raise GroupingNameChanged. Validation pairs the name with
 * the expressions.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	/// <summary>
	/// This class edits a Grouping object: grouping expression and grouping name
	/// </summary>
	internal sealed class GeneralGroupsEditor : DesignerActionContainer, DesignerActionContainersFactory.IGroupsEditor
	{
		#region Private Variable Definitions

		private TypedValueEditor _typedValueName;
		private LabelEx _labelGroupOn;
		private DataGridView _gridGroupExpressions;
		private TypedValueEditor _typedValueDocumentMapLabel;
		private TypedValueEditor _typedValueParentGroup;
		private TypedValueEditor _enabledEditor;
		private EventHandler _groupingNameChanged;
		private EventHandler _groupingChanged;
		private GroupingWrapper _grouping;
		/// <summary>
		/// Detail groupings may keep a name with no group expression; Validate checks this flag.
		/// </summary>
		private readonly bool _isDetail;
		private readonly bool _excludeParentGroup;
		private readonly bool _excludeMapLabel;
		/// <summary>
		/// Name written back when expressions exist but the name was cleared; see
		/// OnExpressionValidating.
		/// </summary>
		private string _initialGroupName = string.Empty;
		private AssociatedControlGroup _groupOnControlGroup;
		private ComboBox _comboBox;
		public event EventHandler GroupingNameChanged
		{
			add => _groupingNameChanged += value;
			remove => _groupingNameChanged -= value;
		}
		public event EventHandler GroupingChanged
		{
			add => _groupingChanged += value;
			remove => _groupingChanged -= value;
		}

		#endregion

		#region Public Methods

		public GeneralGroupsEditor(IServiceProvider serviceProvider)
			: this(serviceProvider, null, false)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, bool isDetail)
			: this(serviceProvider, null, isDetail)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping)
			: this(serviceProvider, grouping, false, false)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail)
			: this(serviceProvider, grouping, isDetail, false)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool excludeParentGroupAndMapLabel)
			: this(serviceProvider, grouping, isDetail, excludeParentGroupAndMapLabel, excludeParentGroupAndMapLabel)
		{
		}

		/// <summary>
		/// A null grouping is replaced by an empty wrapper, so the editors and grid always have a
		/// target.
		/// </summary>
		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool excludeParentGroup, bool excludeMapLabel)
			: base(serviceProvider)
		{
			if (grouping == null)
			{
				grouping = new GroupingWrapper();
			}

			AttachedGroupExpressionsEvents();
			_isDetail = isDetail;
			_grouping = grouping;
			_excludeParentGroup = excludeParentGroup;
			_excludeMapLabel = excludeMapLabel;
			InitializeComponent();
			BindExpressionGrid();
		}

		public void ResetGrouping(GroupingWrapper grouping)
		{
			DetachGroupExpressionsEvents();
			_grouping = grouping;
			AttachedGroupExpressionsEvents();
			_initialGroupName = _grouping.Name;
			// The label and parent editors exist only when their exclude flags are false, so the
			// same flags guard rebinding here.
			if (!_excludeMapLabel)
				_typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, "Label");
			if (!_excludeParentGroup)
				_typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, "Parent");
			_typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, "Name");
			_enabledEditor.ComponentProperty = ComponentProperty.Create(_grouping, "Enabled");
			BindExpressionGrid();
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

		public void SetInitialGroupName(string name)
		{
			_initialGroupName = name;
		}

		/// <summary>
		/// The message is always set, so a None result clears an earlier error; the event is
		/// cancelled only for an error when canCancel is true.
		/// </summary>
		public void ValidateEditor(CancelEventArgs e, bool canCancel = true)
		{
			var userMessage = Validate();

			UserMessageProvider.SetMessage(userMessage);

			if (userMessage.Kind == MessageKind.None) return;

			if (canCancel)
				e.Cancel = true;
		}

		/// <summary>
		/// Sizes grid rows to a hidden ComboBox's preferred height plus one pixel and recomputes
		/// this on font change. It adds one fill column bound to Expression, then adds the controls
		/// in order: name, group-on, then label, parent and enabled as allowed.
		/// </summary>
		private void InitializeComponent()
		{
			_typedValueName = Editor(_grouping, "Name", Resources.SmartPanels.Common.Name);
			_labelGroupOn = new LabelEx(ServiceProvider);
			_gridGroupExpressions = DataGridEx.SmartPanelGrid(ServiceProvider);
			ComponentsToDispose.Add(_gridGroupExpressions);
			if (!_excludeMapLabel)
				_typedValueDocumentMapLabel = Editor(_grouping, "Label", Resources.SmartPanels.Common.DocumentMapLabel);
			if (!_excludeParentGroup)
				_typedValueParentGroup = Editor(_grouping, "Parent", Resources.SmartPanels.Common.ParentGroup);
			_enabledEditor = Editor(_grouping, "Enabled", Resources.SmartPanels.Common.GroupEnabled);
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();

				_typedValueName.ValueChanged += NameValueChanged;
				_typedValueName.Validating += OnNameChanging;
				_typedValueName.TabIndex = 0;
				if (!_excludeMapLabel)
					_typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
				if (!_excludeParentGroup)
					_typedValueParentGroup.ValueChanged += OnValueChanged;

				_labelGroupOn.Text = Resources.SmartPanels.Common.GroupOn;
				_labelGroupOn.TabStop = false;
				_gridGroupExpressions.BorderStyle = BorderStyle.None;
				_gridGroupExpressions.TabIndex = 0;
				_gridGroupExpressions.Validating += OnExpressionValidating;
				_gridGroupExpressions.RowHeadersVisible = false;
				_comboBox = new ComboBox() { Visible = false };
				FontChanged += (sender, args) =>
				{
					_comboBox.Font = Font;
					_comboBox.Size = _comboBox.GetPreferredSize(new Size(int.MaxValue, int.MaxValue));
					_gridGroupExpressions.UpdateRowsHeight(_comboBox.Height + 1);
				};
				_gridGroupExpressions.RowTemplate.Height = _comboBox.Height + 1;
				DataGridViewComboboxColumnEx column = new DataGridViewComboboxColumnEx(ServiceProvider)
				{
					DataPropertyName = "Expression",
					HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
					Width = _gridGroupExpressions.Width,
					DropDownStyle = ComboBoxStyle.DropDown,
					AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
				};

				_gridGroupExpressions.Columns.Add(column);

				_groupOnControlGroup = new AssociatedControlGroup(_labelGroupOn, _gridGroupExpressions, ServiceProvider);
				Controls.Add(_typedValueName);
				Controls.Add(_groupOnControlGroup);
				if (!_excludeMapLabel)
					Controls.Add(_typedValueDocumentMapLabel);
				if (!_excludeParentGroup)
					Controls.Add(_typedValueParentGroup);
				if (_grouping.EnabledPropertySupported)
					Controls.Add(_enabledEditor);
			}
		}

		/// <summary>
		/// Focus given to the panel is passed on to the expression grid.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			_gridGroupExpressions.Focus();
			base.OnGotFocus(e);
		}

		private void NameValueChanged(object sender, EventArgs e)
		{
			if (_groupingNameChanged != null) _groupingNameChanged(sender, e);
			OnGroupingChanged();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			_groupingChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// SetFocus runs in finally, so the first cell is still put into edit mode even if building
		/// the drop-down items fails.
		/// </summary>
		private void BindExpressionGrid()
		{
			try
			{
				IEnumerable<string> comboDropDownItems = ExpressionComboDropDown(ServiceProvider);
				_gridGroupExpressions.DataSource = _grouping.GroupExpressions;
				((DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]).DropDownItems = comboDropDownItems.Cast<object>().ToArray();
			}
			finally
			{
				SetFocus();
			}
		}

		/// <summary>
		/// Lazy iterator: the value-expression entry comes first, then the field names of the
		/// selected component's dataset, read only when the caller calls ToArray.
		/// </summary>
		private static IEnumerable<string> ExpressionComboDropDown(IServiceProvider serviceProvider)
		{
			yield return Resources.Ddr.Resources.ValueExpression;

			var fields = DesignerUtilities.GetFieldsForSelectedComponentsDataSet(serviceProvider);
			if (fields != null)
			{
				foreach (string field in fields)
				{
					yield return field;
				}
			}
		}

		/// <summary>
		/// If the user leaves the grid with an expression but an empty name, the initial name, for
		/// example "Group1", is restored before validation. Validation does not cancel here, so
		/// focus can still leave the grid while the message is shown.
		/// </summary>
		private void OnExpressionValidating(object sender, CancelEventArgs e)
		{
			if (HasGroupExpression && _grouping.Name.Length == 0 && _initialGroupName.Length > 0)
			{
				_typedValueName.Value = _initialGroupName;
				_grouping.Name = _initialGroupName;
			}
			OnGroupingChanged();
			ValidateEditor(e, false);
		}

		/// <summary>
		/// Handlers are detached before the base dispose, and any exception from the base dispose
		/// is swallowed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_gridGroupExpressions != null)
				_gridGroupExpressions.Validating -= OnExpressionValidating;
			if (_typedValueName != null)
			{
				_typedValueName.ValueChanged -= NameValueChanged;
				_typedValueName.Validating -= OnNameChanging;
			}
			if (_typedValueDocumentMapLabel != null)
				_typedValueDocumentMapLabel.ValueChanged -= OnValueChanged;
			if (_typedValueParentGroup != null)
				_typedValueParentGroup.ValueChanged -= OnValueChanged;
			DetachGroupExpressionsEvents();

			try
			{
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Keeps the grid as wide as the panel after each layout pass.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			_gridGroupExpressions.Width = ClientSize.Width;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Errors occur when an expression exists without a name, or when a non-detail grouping has
		/// a name but no expression. For example, name "G1" with all expressions empty is an error
		/// unless _isDetail is true. The check is skipped while the grid is disabled.
		/// </summary>
		private UserMessage Validate()
		{
			if (_gridGroupExpressions != null)
				if (_gridGroupExpressions.Enabled)
					if ((HasGroupExpression && _grouping.Name.Length == 0) ||
						(!_isDetail && _grouping.Name.Length > 0 && !HasGroupExpression))
						return new UserMessage(MessageKind.Error, Resources.SmartPanels.Common.InvalidGrouping, _gridGroupExpressions);

			return new UserMessage(MessageKind.None, string.Empty, _gridGroupExpressions);
		}

		/// <summary>
		/// True as soon as one entry has a non-empty expression; an empty list gives false.
		/// </summary>
		private bool HasGroupExpression
		{
			get
			{
				foreach (ExpressionInfoWrapper info in _grouping.GroupExpressions)
				{
					if (!string.IsNullOrEmpty(info.Expression))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// An empty name passes here and is handled by Validate; a non-empty name must be a valid
		/// CLR identifier, so "1abc" is rejected. Setting the message in finally clears an earlier
		/// error once the name is valid.
		/// </summary>
		private void OnNameChanging(object sender, CancelEventArgs e)
		{
			TypedValueEditor name = (TypedValueEditor)sender;
			var userMessage = new UserMessage(MessageKind.None, string.Empty, name);
			try
			{
				string nameText = name.Value.ToString();
				if (name.Enabled && (!string.IsNullOrEmpty(nameText) && !IsValidName(nameText)))
				{
					userMessage = new UserMessage(MessageKind.Error, string.Format(Resources.SmartPanels.Common.InvalidGeneralGroupName, nameText), name);
					e.Cancel = true;
				}
			}
			finally
			{
				UserMessageProvider?.SetMessage(userMessage);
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

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns quietly when the panel is hidden, the grid has no combo column, or it has no
		/// rows; otherwise it starts editing the first expression cell.
		/// </summary>
		public void SetFocus()
		{
			if (!Visible) return;
			if (_gridGroupExpressions.Columns.Count == 0) return;
			if (!(_gridGroupExpressions.Columns[0] is DataGridViewComboboxColumnEx)) return;
			if (_gridGroupExpressions.Rows.Count == 0) return;
			_gridGroupExpressions.CurrentCell = _gridGroupExpressions.Rows[0].Cells[0];
			_gridGroupExpressions.BeginEdit(false);
		}

		public void SetGridHeight(int height)
		{
			_gridGroupExpressions.Height = height;
		}

		#endregion
	}
}
