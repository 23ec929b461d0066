/*
 * A combo box that edits one cell of a color column in a DataGridView, writing each change back to
 * a property of the current row's data item. Opening the drop-down runs the property's
 * UITypeEditor on the typed text. Leaving the control converts the typed text and stores it, using
 * DefaultColor when the result is empty. Conversion or editor errors go to the
 * IUserMessageProvider taken in Init. Closing that message resets the failing row's property to
 * DefaultColor. _lastRow is set in OnEnter and copied to _errorRow when an error is raised;
 * _hasError blocks clicks until the message closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	internal partial class DataGridColorColumn : DataGridViewColumn
	{
		internal sealed partial class ComboboxEditingControl : System.Windows.Forms.ComboBox, System.Windows.Forms.IDataGridViewEditingControl
		{
			#region Public methods

			public void Init(IServiceProvider serviceProvider)
			{
				// Init must run before any error is reported, because SetErrorMessage sends every
				// message, errors and clears alike, through the provider looked up here.
				_serviceProvider = serviceProvider;
				_userMessageProvider = _serviceProvider.GetService(typeof(Services.UI.DesignerActionUI.Controls.IUserMessageProvider)) as Services.UI.DesignerActionUI.Controls.IUserMessageProvider;
				if (_userMessageProvider != null)
					_userMessageProvider.MessageClosed += OnErrorClosed;
			}

			protected override void OnClick(EventArgs e)
			{
				// While an error message is shown, clicks are swallowed; OnErrorClosed clears the
				// flag.
				if (!_hasError)
				{
					base.OnClick(e);
				}
			}

			protected override void OnDropDown(EventArgs e)
			{
				base.OnDropDown(e);
				ShowUITypeEditor();
			}

			#endregion

			#region private 

			private void ShowUITypeEditor()
			{
				// Without a current row there is no data item, so the editor is not shown.
				if (EditingControlDataGridView?.CurrentRow == null)
					return;

				var targetItem = GetDataItem();
				if (targetItem == null)
					return;

				var componentProperty = ComponentProperty.Create(targetItem, ColumnPropertyName);

				var serviceProvider = targetItem as IServiceProvider;
				var container = serviceProvider?.GetService(typeof(IServiceContainer)) as IServiceContainer;
				if (container == null)
					return;

				// The child container falls back to the item's container for every other service,
				// so the editor service is added here without changing the shared container.
				var temp = new ServiceContainer(container);
				temp.AddService(typeof(IWindowsFormsEditorService), new TypedValueEditControlFactory.UIEditorComboBoxControl.EditorService(this));

				var typeDescriptorContext = new TypeEditorTypeDescriptorContext(serviceProvider, componentProperty);
				try
				{
					// If conversion fails, the raw Text comes back and the error is already shown,
					// so the editor still opens on the text as typed.
					var converted = ConvertFromSafely(componentProperty, typeDescriptorContext, Text, out var _);
					var newColor = UITypeEditorEditValue(componentProperty, typeDescriptorContext, temp, ExpressionInfo.FromString(converted.ToString()));
					componentProperty.SetValue(newColor.ToString());
					base.Text = newColor.ToString();
				}
				catch (Exception exception)
				{
					var errorMessage = exception.Message;
					SetErrorMessage(errorMessage);
				}

				// Marking the cell dirty makes the grid commit the value, whether or not the
				// editor succeeded.
				EditingControlValueChanged = true;
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}

			private object GetDataItem()
			{
				var targetItem = EditingControlDataGridView.CurrentRow.DataBoundItem;
				if (targetItem == null)
				{
					// Unbound items fall back to indexing DataSource by row index; if DataSource
					// is not an IList, this gives null.
					targetItem = (EditingControlDataGridView.DataSource as IList)?[EditingControlDataGridView.CurrentRow.Index];
				}
				return targetItem;
			}

			/// <summary>
			/// The property to edit is the DataPropertyName of the current cell's column.
			/// </summary>
			private string ColumnPropertyName => EditingControlDataGridView.Columns[EditingControlDataGridView.CurrentCell.ColumnIndex].DataPropertyName;

			/// <summary>
			/// Gets current UITypeEditor if exists and shows its UI. Returns the EditValue or the original value if there is no editor.
			/// </summary>
			/// <param name="componentProperty">Component property</param>
			/// <param name="typeDescriptorContext">Type descriptor context</param>
			/// <param name="serviceContainer">Service container</param>
			/// <param name="currentExpression">Current expression info</param>
			private static object UITypeEditorEditValue(ComponentProperty componentProperty, TypeEditorTypeDescriptorContext typeDescriptorContext, IServiceProvider serviceContainer, ExpressionInfo currentExpression)
			{
				// Without an editor, the expression comes back unchanged, so the caller stores
				// what was typed.
				if (componentProperty.UITypeEditor != null)
				{
					return componentProperty.UITypeEditor.EditValue(typeDescriptorContext, serviceContainer, currentExpression);
				}

				return currentExpression;
			}

			public object ConvertFromSafely(ComponentProperty componentProperty, TypeEditorTypeDescriptorContext typeDescriptorContext, object value, out string errorMessage)
			{
				// With no converter there is nothing to convert: the value comes back as it is,
				// with an empty message.
				if (componentProperty.TypeConverter == null)
				{
					errorMessage = "";
					return value;
				}

				try
				{
					errorMessage = "";
					return componentProperty.TypeConverter.ConvertFrom(typeDescriptorContext, System.Globalization.CultureInfo.InvariantCulture, value);
				}
				catch (Exception ex)
				{
					// The message goes both to the out parameter and to the user, and the original
					// value is returned so callers can go on.
					errorMessage = ex.Message;
					SetErrorMessage(errorMessage);
					return value;
				}
			}


			private void SetErrorMessage(string errorMessage)
			{
				var messageKind = MessageKind.None;
				if (errorMessage.Length > 0 && errorMessage.Length > 0)
				{
					messageKind = MessageKind.Error;
				}
				// An empty message is still sent, with MessageKind.None, which replaces any
				// earlier error.
				var message = new UserMessage(messageKind, errorMessage, this);
				_userMessageProvider.SetMessage(message);

				_hasError = messageKind == MessageKind.Error;
				if (_hasError)
				{
					// The row in focus is kept, so OnErrorClosed can reset that row even after the
					// grid moves on.
					_errorRow = _lastRow;
				}
			}

			protected override void OnEnter(EventArgs e)
			{
				base.OnEnter(e);
				// The row index is recorded on entry because the current cell may change before an
				// error is raised.
				if (EditingControlDataGridView.CurrentCell != null)
					_lastRow = EditingControlDataGridView.CurrentCell.RowIndex;
			}

			protected override void OnValidated(EventArgs e)
			{
				if (EditingControlDataGridView?.CurrentRow == null)
					return;

				object item = null;
				try
				{
					// A failed lookup of the data item ends validation without any write or
					// message.
					item = GetDataItem();
				}
				catch
				{
					base.OnValidated(e);
					return;
				}

				var componentProperty = ComponentProperty.Create(item, ColumnPropertyName);

				var serviceProvider = item as IServiceProvider;
				var value = Text;
				var typeDescriptorContext = new TypeEditorTypeDescriptorContext(serviceProvider, componentProperty);
				string errorMessage;
				try
				{
					var convertedValue = ConvertFromSafely(componentProperty, typeDescriptorContext, value, out errorMessage);
					var stringValue = new StringExpressionInfoConverter().ConvertToString(convertedValue);

					// The property is written only when the normalized string differs from the
					// typed text.
					if (!string.Equals(Text, stringValue))
						// If users enter an empty or null expression, set it to black.
					{
						var newValue = string.IsNullOrEmpty(stringValue) ? DefaultColor : stringValue;
						componentProperty.SetValue(newValue);
					}
				}
				catch (Exception exception)
				{
					errorMessage = exception.Message;
				}

				// This runs even on success: an empty errorMessage clears any earlier error.
				SetErrorMessage(errorMessage);

				// The row index is cleared after the message is set, so an error raised here still
				// records the row.
				_lastRow = -1;
				EditingControlValueChanged = true;
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
				base.OnValidated(e);
			}

			private void OnErrorClosed(object sender, EventArgs e)
			{
				_hasError = false;
				// -1 means no error row was recorded; the upper bound covers rows removed since
				// the error.
				if (_errorRow < 0 || _errorRow >= EditingControlDataGridView.RowCount)
					return;

				var item = EditingControlDataGridView.Rows[_errorRow].DataBoundItem ?? (EditingControlDataGridView.DataSource as IList)?[_errorRow];
				var componentProperty = ComponentProperty.Create(item, ColumnPropertyName);
				componentProperty.SetValue(DefaultColor);
				EditingControlValueChanged = true;
				EditingControlDataGridView.NotifyCurrentCellDirty(true);
			}
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// The handler is removed because the provider can outlive this control and
					// would otherwise keep calling into it.
					if (_userMessageProvider != null)
						// ReSharper disable once DelegateSubtraction
						_userMessageProvider.MessageClosed -= OnErrorClosed;
				}
				base.Dispose(disposing);
			}

			#region IDataGridViewEditingControl Members

			public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
			{
				Font = dataGridViewCellStyle.Font;
				ForeColor = dataGridViewCellStyle.ForeColor;
				BackColor = dataGridViewCellStyle.BackColor;
			}

			public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
			{
				// The mask keeps only the low 16 bits, so Shift, Ctrl and Alt flags are dropped
				// before the key code is compared.
				const Keys bitmask = (Keys)65535;
				Keys keyMasked = keyData & bitmask;
				// PageUp through Down covers the paging, Home/End and arrow keys; these and F4
				// stay with the combo box for list navigation instead of going to the grid.
				if ((keyMasked >= Keys.PageUp && keyMasked <= Keys.Down) || keyMasked == Keys.F4)
				{
					return true;
				}
				return !dataGridViewWantsInputKey;
			}

			public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
			{
				return EditingControlFormattedValue;
			}

			public void PrepareEditingControlForEdit(bool selectAll)
			{
			}


			public object EditingControlFormattedValue
			{
				get { return Text; }
				set { Text = value?.ToString(); }
			}

			public Cursor EditingPanelCursor
			{
				get { return Cursor; }
			}

			public bool RepositionEditingControlOnValueChange
			{
				get { return false; }
			}

			#endregion

			public ComboboxEditingControl()
			{
				DefaultColor = "Black";
				// -1 marks that no row has been recorded.
				_lastRow = -1;
				_errorRow = -1;
			}

			#endregion
		}
	}
}
