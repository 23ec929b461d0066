/*
 * Builds a grouping editor panel from several parts: a name editor, an optional document map label
 * editor, an optional parent group editor, an Enabled editor and a one-column grid of group
 * expressions, all bound to a GroupingWrapper. The constructor or ResetGrouping binds the editors
 * to the wrapper's properties and subscribes to its GroupExpressions list. List changes and value
 * edits both surface as GroupingChanged. Validation requires a name whenever any expression is
 * non-empty and, outside detail mode, an expression whenever a name is set. Typed names must also
 * be CLR identifiers. Dispose unhooks the handlers attached during construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

internal sealed partial class GeneralGroupsEditor : DesignerActionContainer, IGroupsEditor
	{
		#region Fields
		/// <summary>
		/// Raised before GroupingChanged when the name editor's value changes, with the name editor
		/// passed as sender.
		/// </summary>
		public event EventHandler GroupingNameChanged;

		public event EventHandler GroupingChanged;

		#endregion

		#region  Ctor, Init

		public GeneralGroupsEditor(IServiceProvider serviceProvider) : this(serviceProvider, null)
		{
		}
		public GeneralGroupsEditor(IServiceProvider serviceProvider, bool isDetail) : this(serviceProvider,null, isDetail)

		{

		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper groupingWrapper)
			: this(serviceProvider, groupingWrapper, false)
		{
		}

		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper groupingWrapper, bool isDetail) : this(serviceProvider, groupingWrapper, isDetail, false)

		{

		}


		/// <summary>
		/// The single flag feeds both exclusions, so this overload hides the parent group and
		/// document map label editors together or shows both.
		/// </summary>
		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper groupingWrapper, bool isDetail, bool excludeParentGroup):this(serviceProvider,groupingWrapper, isDetail, excludeParentGroup, excludeParentGroup)

		{

		}

		/// <summary>
		/// Fields are set before InitializeComponent because it reads _grouping and both exclusion
		/// flags to decide which editors to create; a null wrapper is replaced by a new empty
		/// GroupingWrapper.
		/// </summary>
		public GeneralGroupsEditor(IServiceProvider serviceProvider, GroupingWrapper groupingWrapper, bool isDetail,bool excludeParentGroup,bool excludeMapLabel) : base(serviceProvider)
		{
			_initialGroupName = string.Empty;
			if(groupingWrapper == null)
			{
				groupingWrapper=new GroupingWrapper();
			}

			_isDetail = isDetail;
			_grouping = groupingWrapper;
			AttachedGroupExpressionsEvents();
			_excludeParentGroup = excludeParentGroup;
			_excludeMapLabel = excludeMapLabel;
			InitializeComponent();
			BindExpressionGrid();

		}
		#endregion
		#region Methods

		/// <summary>
		/// Unhooks the old wrapper's list before switching, so the old list stops raising
		/// GroupingChanged. The wrapper's current name becomes the fallback that
		/// OnExpressionValidating restores. Editors are rebound only where InitializeComponent
		/// created them, matching the exclusion flags.
		/// </summary>
		public void ResetGrouping(GroupingWrapper groupingWrapper)
		{
			DetachGroupExpressionsEvents();
			_grouping = groupingWrapper;
			AttachedGroupExpressionsEvents();
			_initialGroupName = _grouping.Name;
			if(!_excludeMapLabel)
			{
				_typedValueDocumentMapLabel.ComponentProperty = ComponentProperty.Create(_grouping, "Label");
			}

			if(!_excludeParentGroup)
			{
				_typedValueParentGroup.ComponentProperty = ComponentProperty.Create(_grouping, "Parent");
			}

			_typedValueName.ComponentProperty = ComponentProperty.Create(_grouping, "Name");
			_enabledEditor.ComponentProperty = ComponentProperty.Create(_grouping, "Enabled");
			BindExpressionGrid();

		}

		private void AttachedGroupExpressionsEvents()
		{
			if(_grouping!=null)
			{
				if(_grouping.GroupExpressions != null)
				{
					_grouping.GroupExpressions.ListChanged +=OnGroupExpressionsChanged;
				}

			}

		}
		private void DetachGroupExpressionsEvents()
		{
			if(_grouping != null)
			{
				if(_grouping.GroupExpressions != null)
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
		/// Posts the result of Validate through UserMessageProvider, which also clears an earlier
		/// message when the result is valid. Only an error with cancel true sets e.Cancel, so the
		/// expression grid passes false to report an error without blocking focus changes.
		/// </summary>
		public void ValidateEditor(CancelEventArgs e,bool cancel=true)
		{
			UserMessage message=Validate();
			UserMessageProvider.SetMessage(message);
			if(message.Kind == MessageKind.None)
			{
				return;
			}

			if(cancel)
			{
				e.Cancel = true;
			}


		}
		/// <summary>
		/// Editors are created before the layout transaction and added inside it in display order.
		/// The Enabled editor is always created but added only when the wrapper supports it. The
		/// hidden combo box only measures a preferred height: rows are one pixel taller than it,
		/// and the FontChanged handler remeasures it and resizes existing rows.
		/// </summary>
		private void InitializeComponent()
		{

			_typedValueName=this.Editor(_grouping, "Name", CommonSmartPanel.Name);
			_labelGroupOn = new LabelEx(ServiceProvider);
			_gridGroupExpressions = DataGridEx.SmartPanelGrid(ServiceProvider);
			ComponentsToDispose.Add(_gridGroupExpressions);
			if(!_excludeMapLabel)
			{
				_typedValueDocumentMapLabel = this.Editor(_grouping, "Label", CommonSmartPanel.DocumentMapLabel);
			}

			if(!_excludeParentGroup)
			{
				_typedValueParentGroup = this.Editor(_grouping, "Parent", CommonSmartPanel.ParentGroup);
			}

			_enabledEditor = this.Editor(_grouping, "Enabled", CommonSmartPanel.GroupEnabled);



			using(new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				_typedValueName.ValueChanged += NameValueChanged;
				_typedValueName.Validating += OnNameChanging;
				_typedValueName.TabIndex = 0;
				if(!_excludeMapLabel)
				{
					_typedValueDocumentMapLabel.ValueChanged += OnValueChanged;
				}

				if(!_excludeParentGroup)
				{
					_typedValueParentGroup.ValueChanged += OnValueChanged;
				}



				_labelGroupOn.Text = CommonSmartPanel.GroupOn;
				_labelGroupOn.TabStop = false;

				_gridGroupExpressions.BorderStyle = BorderStyle.None;
				_gridGroupExpressions.TabIndex = 0;
				_gridGroupExpressions.Validating += OnExpressionValidating;

				_gridGroupExpressions.RowHeadersVisible = false;
				_comboBox = new()
				{
					Visible = false
				};
				FontChanged += (a,b) =>
				{
					_comboBox.Font = Font;
					_comboBox.Size = _comboBox.GetPreferredSize(new System.Drawing.Size(Int32.MaxValue, Int32.MaxValue));
					_gridGroupExpressions.UpdateRowsHeight(_comboBox.Height + 1);
				};
				_gridGroupExpressions.RowTemplate.Height = _comboBox.Height + 1;

				var exprCol=new DataGridViewComboboxColumnEx(ServiceProvider)
				{
					DataPropertyName = "Expression",
					HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
					Width = _gridGroupExpressions.Width,
					DropDownStyle = ComboBoxStyle.DropDown,
					AutoSizeMode=DataGridViewAutoSizeColumnMode.Fill

				};
				_gridGroupExpressions.Columns.Add(exprCol);
				_groupOnControlGroup = new AssociatedControlGroup(_labelGroupOn, _gridGroupExpressions, ServiceProvider);
				Controls.Add(_typedValueName);
				Controls.Add(_groupOnControlGroup);
				if(!_excludeMapLabel)
				{
					Controls.Add(_typedValueDocumentMapLabel);
				}

				if(!_excludeParentGroup)
				{
					Controls.Add(_typedValueParentGroup);
				}

				if(_grouping.EnabledPropertySupported)
				{
					Controls.Add(_enabledEditor);
				}

			}
		}

		/// <summary>
		/// Forwards focus to the expression grid, so tabbing into the panel lands on the
		/// expressions.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			_gridGroupExpressions.Focus();
			base.OnGotFocus(e);
		}

		private void NameValueChanged(object sender,EventArgs e)
		{
			if(GroupingNameChanged != null)
			{
				GroupingNameChanged(sender, e);
			}

			OnGroupingChanged();
		}

		private void OnValueChanged(object sender,EventArgs e)
		{
			OnGroupingChanged();
		}

		private void OnGroupingChanged()
		{
			GroupingChanged?.Invoke(this, new EventArgs());
		}
		/// <summary>
		/// SetFocus runs in finally, so the focus step still happens even if binding or building
		/// the dropdown throws. The dropdown items are rebuilt on each binding, so the field names
		/// follow the current selection.
		/// </summary>
		private void BindExpressionGrid()
		{
			try
			{
				_gridGroupExpressions.DataSource = _grouping.GroupExpressions;
				((DataGridViewComboboxColumnEx)_gridGroupExpressions.Columns[0]).DropDownItems = ExpressionComboDropDown(ServiceProvider).Cast<object>().ToArray();
			}
			finally
			{
				SetFocus();
			}
		}
		/// <summary>
		/// Lazily yields the localized string for each ValueExpression resource key, then the field
		/// names of the selected components' data set; a null field list ends the sequence after
		/// the resource entries.
		/// </summary>
		private static IEnumerable<string> ExpressionComboDropDown(IServiceProvider serviceProvider)
		{
			foreach(var item in ValueExpression)
			{
				yield return Resources.Ddr.Resources.ResourceManager.GetString(item);
			}

			var selectedComponentsFields = DesignerHelper.GetFieldsForSelectedComponentsDataSet(serviceProvider);
			if(selectedComponentsFields==null)
			{
				yield break;
			}
			foreach(var item in selectedComponentsFields)
			{
				yield return item;
			}
		}

		/// <summary>
		/// When expressions exist but the name was cleared, the non-empty initial name is written
		/// back to both the editor and the wrapper, so the check below passes. For example, with
		/// initial name "Group1", an empty name and one expression, the name becomes "Group1"
		/// again.
		/// </summary>
		private void OnExpressionValidating(object sender,CancelEventArgs e)
		{
			if(HasGroupExpression)
			{
				if(_grouping.Name.Length == 0)
				{
					if(_initialGroupName.Length > 0)
					{
						_typedValueName.Value = _initialGroupName;
						_grouping.Name = _initialGroupName;
					}

				}

			}

			OnGroupingChanged();
			ValidateEditor(e, false);
		}
		/// <summary>
		/// Handlers are removed before base disposal. Any exception from base.Dispose is caught and
		/// ignored, so the method always returns normally.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(_gridGroupExpressions != null)
			{
				_gridGroupExpressions.Validating -= OnExpressionValidating;
			}

			if(_typedValueName!=null)
			{
				_typedValueName.ValueChanged -= NameValueChanged;
				_typedValueName.Validating -= OnNameChanging;
			}

			if(_typedValueDocumentMapLabel != null)
			{
				_typedValueDocumentMapLabel.ValueChanged -= OnValueChanged;
			}

			if(_typedValueParentGroup != null)
			{
				_typedValueParentGroup.ValueChanged -= OnValueChanged;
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

		/// <summary>
		/// The grid follows the client width after base layout, and its Fill column spreads across
		/// that width.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			_gridGroupExpressions.Width = ClientSize.Width;
		}

		/// <summary>
		/// Worked cases: an expression with an empty name is an error; outside detail mode, name
		/// "G1" with no expression is an error; in detail mode, a name with no expression is valid;
		/// a null or disabled grid is always valid.
		/// </summary>
		private UserMessage Validate()
		{
			if(_gridGroupExpressions!=null)
			{
				if(_gridGroupExpressions.Enabled)
				{
					var invalidGrouping=HasGroupExpression && _grouping.Name.Length == 0;
					if(invalidGrouping || !_isDetail && _grouping.Name.Length > 0 && !HasGroupExpression)
					{

						return new UserMessage(MessageKind.Error, CommonSmartPanel.InvalidGrouping, _gridGroupExpressions);
					}

				}

			}

			return new UserMessage(MessageKind.None, string.Empty, _gridGroupExpressions);
		}
		/// <summary>
		/// True as soon as one row has a non-null, non-empty Expression; an empty list gives false.
		/// </summary>
		private bool HasGroupExpression
		{
			get
			{
				foreach(ExpressionInfoWrapper item in _grouping.GroupExpressions)
				{
					if(!string.IsNullOrEmpty(item.Expression))
					{
						return true;
					}

				}

				return false;
			}

		}

		/// <summary>
		/// Only a non-empty value in an enabled editor is checked, so an empty name passes here and
		/// is caught by Validate instead. A failing name cancels validation to keep focus in the
		/// editor. The message is posted in finally, which clears an earlier error once the name is
		/// valid.
		/// </summary>
		private void OnNameChanging(object sender,CancelEventArgs e)
		{
			var tValue=(TypedValueEditor)sender;
			var validMessage=new UserMessage(MessageKind.None, string.Empty, tValue);
			try
			{
				var value=tValue.Value.ToString();

				if(tValue.Enabled)
				{
					if(!string.IsNullOrEmpty(value))
					{
						var validName=IsValidName(value);

						if(!validName)
						{
							validMessage = new UserMessage(MessageKind.Error, string.Format(CommonSmartPanel.InvalidGeneralGroupName, value), tValue);

							e.Cancel = true;

						}
					}

				}

			}
			finally
			{
				if(UserMessageProvider != null)
				{
					UserMessageProvider.SetMessage(validMessage);
				}

			}
		}

		private static bool IsValidName(string groupName)
		{
			return DesignerHelper.IsValidCLRIdentifier(groupName);
		}


		private void OnGroupExpressionsChanged(object sender,ListChangedEventArgs e)
		{
			OnGroupingChanged();
		}
		#endregion
		#region IGroupsEditor implementation

		/// <summary>
		/// Puts the first cell into edit mode only when the control is visible, the first column
		/// has the combo type and at least one row exists; otherwise it does nothing.
		/// </summary>
		public void SetFocus()
		{
			if(!Visible)
			{
				return;
			}

			if(_gridGroupExpressions.Columns.Count == 0)
			{
				return;
			}

			if(!(_gridGroupExpressions.Columns[0] is DataGridViewComboboxColumnEx))
			{
				return;
			}

			if(_gridGroupExpressions.Rows.Count == 0)
			{
				return;
			}

			_gridGroupExpressions.CurrentCell = _gridGroupExpressions.Rows[0].Cells[0];
			_gridGroupExpressions.BeginEdit(false);
		}

		public void SetGridHeight(int height)
		{
			_gridGroupExpressions.Height = height;
		}

		#endregion

	}
