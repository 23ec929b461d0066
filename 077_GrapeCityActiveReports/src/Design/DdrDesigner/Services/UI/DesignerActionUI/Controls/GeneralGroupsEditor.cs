/*
 * Edits one grouping in a smart panel: a name editor, a grid of group expressions with an editable
 * combo column, and optional document map label, parent group and enabled editors, each bound to a
 * property of a GroupingWrapper. Edits to the name, label, parent or expression list all lead to
 * GroupingChanged, and name edits raise GroupingNameChanged first. The wrapper's expression list
 * is subscribed in the constructor and ResetGrouping and unsubscribed in ResetGrouping and
 * Dispose, so only the current wrapper raises events. Validation runs when the name editor or the
 * grid validates, and its result goes to UserMessageProvider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using sr = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	///     Choose General Group Editor.
	/// </summary>
	internal sealed class GeneralGroupsEditor : DesignerActionContainer, DesignerActionContainersFactory.IGroupsEditor
	{
		private TypedValueEditor _typedValueName;
		private LabelEx _labelGroupOn;
		private DataGridView _gridGroupExpressions;
		/// <summary>
		/// Null when _excludeMapLabel is set, because InitializeComponent then never creates it.
		/// </summary>
		private TypedValueEditor _typedValueDocumentMapLabel;
		/// <summary>
		/// Null when _excludeParentGroup is set.
		/// </summary>
		private TypedValueEditor _typedValueParentGroup;
		private TypedValueEditor _enabledEditor;

		/// <summary>
		/// Occurs before user change group name or when it created,
		/// require to change report's items Data Grouping Name
		/// </summary>
		public event EventHandler GroupingNameChanged;

		/// <summary>
		/// Should occur whem user change group name or group expression,
		/// for update dependent fields
		/// </summary>
		public event EventHandler GroupingChanged;

		/// <summary>
		/// When true, Validate accepts a named grouping that has no expressions.
		/// </summary>
		private readonly bool _isDetail;
		private readonly bool _excludeParentGroup;
		private readonly bool _excludeMapLabel;

		/// <summary>
		/// Represents Groups for choosed in Choose General Group Editor
		/// </summary>
		private GroupingWrapper _grouping;
		private AssociatedControlGroup _groupOnControlGroup;
		/// <summary>
		/// Never added to Controls; it only measures a combo box's preferred height so grid rows
		/// are one pixel taller than an editing combo.
		/// </summary>
		private ComboBox _comboBox;
		/// <summary>
		/// OnExpressionValidating copies this into an empty name only when it is non-empty.
		/// </summary>
		private string _initialGroupName = string.Empty;

		public GeneralGroupsEditor(IServiceProvider serviceProvider)
			: this(serviceProvider, null, false)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, bool isDetail)
			: this(serviceProvider, null, isDetail)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping)
			:this(serviceProvider, grouping, false, false)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail) : this(serviceProvider, grouping, isDetail, false)
		{
		}

		/// <summary>
		/// The same flag is passed for excludeMapLabel, so this overload hides both the parent
		/// group and the map label editors or neither.
		/// </summary>
		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool excludeParentGroup) : this(serviceProvider, grouping, isDetail, excludeParentGroup, excludeParentGroup)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper grouping, bool isDetail, bool excludeParentGroup, bool excludeMapLabel) : base(serviceProvider)
		{
			// A null grouping becomes an empty wrapper so later code can dereference _grouping
			// without checks.
			if (grouping == null)
			{
				grouping = new GroupingWrapper();
			}

			_isDetail = isDetail;
			_grouping = grouping;
			AttachedGroupExpressionsEvents();
			_excludeParentGroup = excludeParentGroup;
			_excludeMapLabel = excludeMapLabel;
			InitializeComponent();
			// Must follow InitializeComponent, which creates the grid and the combo column that
			// BindExpressionGrid casts.
			BindExpressionGrid();
		}

		/// <summary>
		/// reset editor for edditing another grouping.
		/// </summary>
		/// <param name="grouping">new Grouping to edit.</param>
		public void ResetGrouping(GroupingWrapper grouping)
		{
			// Unhooking the old list first stops it from raising GroupingChanged for a grouping
			// this editor no longer shows.
			DetachGroupExpressionsEvents();
			_grouping = grouping;
			AttachedGroupExpressionsEvents();
			// Overwrites any earlier SetInitialGroupName value, so a caller wanting a different
			// fallback must call it after this.
			_initialGroupName = _grouping.Name;
			if (!_excludeMapLabel)
			{
				_typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, nameof(_grouping.Label));
			}

			if (!_excludeParentGroup)
			{
				_typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, nameof(_grouping.Parent));
			}

			_typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, nameof(_grouping.Name));
			_enabledEditor.ComponentProperty = ComponentProperty.Create(_grouping, nameof(_grouping.Enabled));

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

		/// <summary>
		///     Set Initial Group name for compare it with report items group names with
		///     the same expressions.
		///     If new group Expression was added set to Ddr _grouping Name to
		///     this initial name for bind with this group.
		/// </summary>
		/// <param name="groupName">new Grouping Name,</param>
		public void SetInitialGroupName(string groupName)
		{
			_initialGroupName = groupName;
		}

		/// <summary>
		///     Validates the specified general SmartPanel.
		///     If it's wrong - specified method prints error message.
		/// </summary>
		public void ValidateEditor(CancelEventArgs e, bool cancelOnError = true)
		{
			// The message is always set, even when it is None, so a passing check clears an
			// earlier error.
			UserMessage message = Validate();
			UserMessageProvider.SetMessage(message);

			if (message.Kind == MessageKind.None)
			{
				return;
			}

			if (cancelOnError)
			{
				e.Cancel = true;
			}
		}

		private void InitializeComponent()
		{
			this._typedValueName = Editor(this._grouping, nameof(this._grouping.Name), sr.Name);
			this._labelGroupOn = new LabelEx(this.ServiceProvider, null);
			this._gridGroupExpressions = DataGridEx.SmartPanelGrid(this.ServiceProvider);
			this.ComponentsToDispose.Add(_gridGroupExpressions);
			if (!_excludeMapLabel)
			{
				this._typedValueDocumentMapLabel = Editor(this._grouping, nameof(this._grouping.Label), sr.DocumentMapLabel);
			}

			if (!_excludeParentGroup)
			{
				this._typedValueParentGroup = Editor(this._grouping, nameof(this._grouping.Parent), sr.ParentGroup);
			}

			this._enabledEditor = Editor(this._grouping, nameof(this._grouping.Enabled), sr.GroupEnabled);

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				// 
				// typedValueEditorGroupName
				// 
				this._typedValueName.ValueChanged += NameValueChanged;
				this._typedValueName.Validating += OnNameChanging;
				this._typedValueName.TabIndex = 0;
				// 
				// typedValueEditorDocumentMapLabel
				// 
				if (!_excludeMapLabel)
				{
					this._typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
				}

				// 
				// typedValueEditorParentGroup
				// 
				if (!_excludeParentGroup)
				{
					_typedValueParentGroup.ValueChanged += OnValueChanged;
				}

				// 
				// labelGroupOn
				// 
				this._labelGroupOn.Text = sr.GroupOn;
				this._labelGroupOn.TabStop = false;
				// 
				// gridGroupExpressions
				// 
				this._gridGroupExpressions.BorderStyle = BorderStyle.None;
				this._gridGroupExpressions.TabIndex = 0;
				this._gridGroupExpressions.Validating += this.OnExpressionValidating;
				this._gridGroupExpressions.RowHeadersVisible = false;
				_comboBox = new ComboBox { Visible = false };
				FontChanged += (sender, _) =>
				{
					_comboBox.Font = Font;
					_comboBox.Size = _comboBox.GetPreferredSize(new Size(int.MaxValue, int.MaxValue));
					_gridGroupExpressions.UpdateRowsHeight(_comboBox.Height + 1);
				};
				_gridGroupExpressions.RowTemplate.Height = _comboBox.Height + 1;

				var column = new DataGridViewComboboxColumnEx(this.ServiceProvider)
				{
					DataPropertyName = nameof(ExpressionInfoWrapper.Expression),
					HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
					Width = this._gridGroupExpressions.Width,
					DropDownStyle = ComboBoxStyle.DropDown,
					AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
				};
				this._gridGroupExpressions.Columns.Add(column);
				this._groupOnControlGroup = new AssociatedControlGroup(this._labelGroupOn,
					this._gridGroupExpressions, ServiceProvider);

				Controls.Add(_typedValueName);
				Controls.Add(_groupOnControlGroup);

				if (!_excludeMapLabel)
				{
					Controls.Add(_typedValueDocumentMapLabel);
				}
				if (!_excludeParentGroup)
				{
					Controls.Add(_typedValueParentGroup);
				}

				if (_grouping.EnabledPropertySupported)
				{
					Controls.Add(_enabledEditor);
				}
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			_gridGroupExpressions.Focus();
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Forwards the name editor as sender to GroupingNameChanged, then raises GroupingChanged
		/// with this editor as sender.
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
			GroupingChanged?.Invoke(this, new EventArgs());
		}

		private void BindExpressionGrid()
		{
			try
			{
				// The column's drop-down list is rebuilt on each bind; ToArray runs the lazy
				// ExpressionComboDropDown sequence once.
				_gridGroupExpressions.DataSource = _grouping.GroupExpressions;
				((DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]).DropDownItems = ExpressionComboDropDown(ServiceProvider).Cast<object>().ToArray();
			}
			finally
			{
				// Runs even if binding throws, so the first expression cell is still put into edit
				// mode when possible.
				SetFocus();
			}
		}

		/// <summary>
		/// Yields the localized string for each entry of ValueExpression, then the field names from
		/// the helper; when the helper returns null only the localized strings are produced.
		/// </summary>
		private static IEnumerable<string> ExpressionComboDropDown(IServiceProvider serviceProvider)
		{
			foreach (var resourceName in ValueExpression)
			{
				yield return DdrResources.ResourceManager.GetString(resourceName);
			}

			var expressions = DesignerHelpers.GetFieldsForSelectedComponentsDataSet(serviceProvider);
			if (expressions == null)
				yield break;

			foreach (var expression in expressions)
			{
				yield return expression;
			}
		}

		private void OnExpressionValidating(object sender, CancelEventArgs e)
		{
			// Example: the name is cleared to "" and _initialGroupName is "Group1"; once the user
			// enters an expression, both the editor and the wrapper get "Group1", so Validate does
			// not report an expression without a name.
			if (HasGroupExpression && _grouping.Name.Length == 0 && _initialGroupName.Length > 0)
			{
				_typedValueName.Value = _initialGroupName;
				_grouping.Name = _initialGroupName;
			}

			OnGroupingChanged();
			// Passes false, so an invalid grid shows its message but does not cancel validation.
			ValidateEditor(e, false);
		}

		protected override void Dispose(bool disposing)
		{
			if (this._gridGroupExpressions != null)
			{
				this._gridGroupExpressions.Validating -= this.OnExpressionValidating;
			}

			if (this._typedValueName != null)
			{
				this._typedValueName.ValueChanged -= this.NameValueChanged;
				this._typedValueName.Validating -= this.OnNameChanging;
			}

			if (this._typedValueDocumentMapLabel != null)
			{
				this._typedValueDocumentMapLabel.ValueChanged -= this.OnValueChanged;
			}

			if (this._typedValueParentGroup != null)
			{
				this._typedValueParentGroup.ValueChanged -= this.OnValueChanged;
			}

			DetachGroupExpressionsEvents();

			try
			{
				base.Dispose(disposing);
			}
			catch
			{
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Keeps the grid as wide as the panel on every layout.
			_gridGroupExpressions.Width = ClientSize.Width;
		}

		private UserMessage Validate()
		{
			if (_gridGroupExpressions != null)
			{
				// if 'Expressions' grid disabled, we should validate nothing
				if (_gridGroupExpressions.Enabled)
				{
					// DataAggregateGroup must have expressions for grouping, 
					// but DataGroup can accept zero expressions (what is the case for reportItem.Data.Mode == DateMode.Detail)
					if ((HasGroupExpression && _grouping.Name.Length == 0) ||
					    (!_isDetail && _grouping.Name.Length > 0 && !HasGroupExpression))
					{
						// Example: with _isDetail false, name "Group1" and only blank expressions
						// gives an error; with _isDetail true the same input passes. Name "" with
						// any non-empty expression is always an error.
						return new UserMessage(MessageKind.Error, sr.InvalidGrouping, _gridGroupExpressions);
					}
				}
			}

			return new UserMessage(MessageKind.None, string.Empty, _gridGroupExpressions);
		}

		/// <summary>
		/// True when at least one entry has a non-empty Expression; blank rows do not count, and an
		/// empty list gives false.
		/// </summary>
		private bool HasGroupExpression
		{
			get
			{
				foreach (ExpressionInfoWrapper expressionInfoWrapper in _grouping.GroupExpressions)
				{
					if (!string.IsNullOrEmpty(expressionInfoWrapper.Expression))
					{
						return true;
					}
				}

				return false;
			}
		}

		private void OnNameChanging(object sender, CancelEventArgs e)
		{
			var component = (TypedValueEditor)sender;
			// Starts as a None message, so a valid name clears an earlier error on this editor.
			var message = new UserMessage(MessageKind.None, string.Empty, component);

			try
			{
				string validationText = component.Value.ToString();
				// Empty text and a disabled editor both pass; only non-empty text that fails
				// IsValidName is rejected, and e.Cancel keeps focus in the editor.
				if (component.Enabled && !string.IsNullOrEmpty(validationText) && !IsValidName(validationText))
				{
					message = new UserMessage(MessageKind.Error, string.Format(sr.InvalidGeneralGroupName, validationText), component);
					e.Cancel = true;
				}
			}
			finally
			{
				if (UserMessageProvider != null)
				{
					UserMessageProvider.SetMessage(message);
				}
			}
		}

		private static bool IsValidName(string name)
		{
			return DesignerHelpers.IsValidCLRIdentifier(name);
		}

		private void OnGroupExpressionsChanged(object sender, ListChangedEventArgs e)
		{
			OnGroupingChanged();
		}

		/// <summary>
		/// Each guard returns quietly: hidden panel, no column, a first column of another type, or
		/// no rows.
		/// </summary>
		public void SetFocus()
		{
			if (!Visible)
			{
				return;
			}

			if (_gridGroupExpressions.Columns.Count == 0)
			{
				return;
			}

			if (!(_gridGroupExpressions.Columns[0] is DataGridViewComboboxColumnEx))
			{
				return;
			}

			if (_gridGroupExpressions.Rows.Count == 0)
			{
				return;
			}

			_gridGroupExpressions.CurrentCell = _gridGroupExpressions.Rows[0].Cells[0];
			// false means the edit starts without selecting all of the cell's text.
			_gridGroupExpressions.BeginEdit(false);
		}

		public void SetGridHeight(int height)
		{
			_gridGroupExpressions.Height = height;
		}
	}
}
