using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    /// <summary>
    /// Provides a System.Windows.Forms.DataGridViewColumn that is hosting a ComboboxCell
    /// </summary>
    internal class DataGridColorColumn : DataGridViewColumn
    {
        /// <summary>
        /// Passed to each editing control through Init when editing begins, so the control can
        /// reach the user message service.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Implements the constructor and sets the cell template to the custom ComboboxCell
        /// </summary>
        public DataGridColorColumn(IServiceProvider serviceProvider)
            : base(new ComboboxCell())
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Gets/Sets the cell template to use for the column.  It is the cell used to measure/paint when no specific cell exists for a particular row.
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if ((value != null) && (!value.GetType().IsAssignableFrom(typeof(ComboboxCell))))
                {
                    throw new InvalidCastException("Must be a ComboboxCell");
                }
                base.CellTemplate = value;
            }
        }

        /// <summary>
        /// Implements a cell that is edited with a ComboboxEditingControl
        /// </summary>
        public class ComboboxCell : DataGridViewTextBoxCell
        {
            /// <summary>
            /// Initializes the editing control with the cell value and the column's service provider
            /// </summary>
            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                ComboboxEditingControl entry = (ComboboxEditingControl)DataGridView.EditingControl;
                // A cell with no value shows DefaultNewRowValue, which is null, so a new row
                // starts with empty text.
                entry.Text = (string)GetValue(rowIndex) ?? (string)DefaultNewRowValue;
                // The cast assumes this cell is hosted by a DataGridColorColumn; any other owning
                // column throws here.
                entry.Init(((DataGridColorColumn)OwningColumn)._serviceProvider);
            }

            /// <summary>
            /// Gets the type of the control that is hosted in the cell (ComboBox)
            /// </summary>
            public override Type EditType
            {
                get
                {
                    return typeof(ComboboxEditingControl);
                }
            }

            /// <summary> Gets the System.Type of the value that the cell contains. </summary>
            /// <returns> A System.Type that represents the data type of the value that the cell contains </returns>
            public override Type ValueType
            {
                get
                {
                    return typeof(string);
                }
            }

            /// <summary>
            /// Gets the DefaultNewRowValue for the cell (empty).  This is used here to make the new row empty.
            /// </summary>
            public override object DefaultNewRowValue
            {
                get { return null; }
            }
        }

        internal sealed class ComboboxEditingControl : ComboBox, IDataGridViewEditingControl
        {
            /// <summary>
            /// Written to the property when validation yields an empty string and when a shown
            /// error message is closed.
            /// </summary>
            public string DefaultColor = "Black";
            /// <summary>
            /// Row index recorded on entering the control; -1 means none. Cleared after each
            /// validation.
            /// </summary>
            private int _lastRow = -1;
            /// <summary>
            /// Row that was current when the last error was reported; OnErrorClosed acts only if it
            /// is still a valid row index.
            /// </summary>
            private int _errorRow = -1;
            private IServiceProvider _serviceProvider;
            private IUserMessageProvider _userMessageProvider;
            /// <summary>
            /// While set, clicks on the control are ignored; it is cleared by a non-error message
            /// or by closing the message.
            /// </summary>
            private bool _hasError;

            public void Init(IServiceProvider serviceProvider)
            {
                _serviceProvider = serviceProvider;
                _userMessageProvider = _serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

                if (_userMessageProvider != null)
                {
                    _userMessageProvider.MessageClosed += OnErrorClosed;
                }
            }

            protected override void OnClick(EventArgs e)
            {
                if(!_hasError)
                    base.OnClick(e);
            }

            protected override void OnDropDown(EventArgs e)
            {
                base.OnDropDown(e);
                // Opening the drop-down runs the property's type editor rather than choosing from
                // a list of items.
                ShowUITypeEditor();
            }

            private void ShowUITypeEditor()
            {
                if (EditingControlDataGridView?.CurrentRow == null)
                {
                    return;
                }
                var dataSourceItem = GetDataItem();
                if (dataSourceItem == null)
                {
                    return;
                }

                // The edited property is the column's DataPropertyName on the current row's item.
                var member = ComponentProperty.Create(dataSourceItem, ColumnPropertyName);

                var serviceProvider = dataSourceItem as IServiceProvider;
                // Without an IServiceContainer from the item, no editor is shown and the cell is
                // not marked dirty.
                var reportContainer = serviceProvider?.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (reportContainer == null)
                    return;


                // The editor service goes into a child container; passing false keeps it from
                // being promoted into the report's container.
                var serviceContainer = new ServiceContainer(reportContainer);
                serviceContainer.AddService(typeof(IWindowsFormsEditorService),
                    new TypedValueEditControlFactory.UIEditorComboBoxControl.EditorService(this), false);

                string message;
                var context = new TypeEditorTypeDescriptorContext(serviceProvider, member);
                try
                {
                    // The text is parsed with the invariant culture; on failure the error is shown
                    // and the raw text is used.
                    var value = ConvertFromSafely(member, context,
                        this.Text, out message);
                    var newValue = UITypeEditorEditValue(member, context, serviceContainer,
                        ExpressionInfo.FromString(value.ToString()));
                    member.SetValue(newValue.ToString());
                    this.Text = newValue.ToString();
                }
                catch (Exception ex)
                {
                    // Failures from the editor or from SetValue are reported, and the cell is
                    // still marked dirty below.
                    message = ex.Message;
                    SetErrorMessage(message);
                }

                // Reached on every path past the early returns, so the grid commits the edited
                // value.
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }

            private object GetDataItem()
            {
                var obj = EditingControlDataGridView.CurrentRow.DataBoundItem;
                if (obj == null)
                {
                    // Fallback for rows with no bound item: index the DataSource directly. The
                    // result is null if DataSource is not an IList.
                    obj = (EditingControlDataGridView.DataSource as IList)?[EditingControlDataGridView.CurrentRow.Index];
                }
                return obj;
            }

            private string ColumnPropertyName
            {
                get
                {
                    return EditingControlDataGridView.Columns[EditingControlDataGridView.CurrentCell.ColumnIndex].DataPropertyName;
                }
            }

            private static object UITypeEditorEditValue(ComponentProperty member, TypeEditorTypeDescriptorContext info, IServiceProvider scope, object value)
            {
                if (member.UITypeEditor != null)
                    return member.UITypeEditor.EditValue(info, scope, value);
                return value;
            }

            /// <summary>
            /// Conversion errors never escape: they are reported and the input is returned
            /// unchanged. Message is empty on success or when there is no converter.
            /// </summary>
            public object ConvertFromSafely(ComponentProperty member, TypeEditorTypeDescriptorContext info, object value, out string message)
            {
                if (member.TypeConverter == null)
                {
                    message = "";
                    return value;
                }
                try
                {
                    message = "";
                    return member.TypeConverter.ConvertFrom(info, System.Globalization.CultureInfo.InvariantCulture, value);
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    SetErrorMessage(message);
                    return value;
                }
            }

            private void SetErrorMessage(string message)
            {
                // An empty message is still sent, as MessageKind.None, and it clears _hasError.
                var kind = MessageKind.None;
                if (message.Length > 0 && message.Length > 0)
                {
                    kind = MessageKind.Error;
                }
                var currentMessage = new UserMessage(kind, message, this);
                _userMessageProvider?.SetMessage(currentMessage);
                _hasError = kind == MessageKind.Error;
                if(_hasError)
                {
                    // The error is tied to the row recorded by OnEnter.
                    _errorRow = _lastRow;
                }
            }

            protected override void OnEnter(EventArgs e)
            {
                base.OnEnter(e);
                if (EditingControlDataGridView.CurrentCell != null)
                {
                    _lastRow = EditingControlDataGridView.CurrentCell.RowIndex;
                }
            }

            protected override void OnValidated(EventArgs e)
            {
                if (EditingControlDataGridView?.CurrentRow == null)
                {
                    return;
                }
                object item = null;
                try
                {
                    // If the row's item cannot be read, validation is skipped and nothing is
                    // written.
                    item = GetDataItem();
                }
                catch
                {
                    base.OnValidated(e);
                    return;
                }

                var member = ComponentProperty.Create(item,
                    ColumnPropertyName);
                var context = new TypeEditorTypeDescriptorContext(item as IServiceProvider, member);
                string message;
                try
                {
                    var value = ConvertFromSafely(member, context, Text, out message);
                    var stringConverter = new StringExpressionInfoConverter();
                    // The converted value is turned back into a string; the property is written
                    // only when that string differs from the typed text, and an empty result
                    // becomes DefaultColor.
                    var val = stringConverter.ConvertToString(value);
                    if (!string.Equals(Text, val))
                    {
                        var barVal = string.IsNullOrEmpty(val) ? DefaultColor : val;
                        member.SetValue(barVal);
                    }
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                }

                // Sent on every path, so a successful validation replaces an earlier error with an
                // empty message.
                SetErrorMessage(message);
                // Clears the row so a later error is not tied to the row just validated.
                _lastRow = -1;
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
                base.OnValidated(e);
            }

            private void OnErrorClosed(object sender, EventArgs e)
            {
                _hasError = false;

                var errorRow = _errorRow;
                _errorRow = -1;

                // Stops when no error row was recorded, it is no longer in the grid, or it is not the current row.
                if (errorRow < 0 || errorRow >= EditingControlDataGridView.RowCount || errorRow != EditingControlDataGridView.CurrentRow?.Index) return;

                // Resets the property of the error row's item to DefaultColor after the error has
                // been dismissed.
                var item = EditingControlDataGridView.Rows[errorRow].DataBoundItem ?? (EditingControlDataGridView.DataSource as IList)?[errorRow];
                ComponentProperty.Create(item, ColumnPropertyName).SetValue(DefaultColor);
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }

            protected override void Dispose(bool isDisposing)
            {
                if (isDisposing)
                {
                    if (_userMessageProvider != null)
                    {
                        // Unsubscribes so the message provider no longer calls into a disposed
                        // control.
                        _userMessageProvider.MessageClosed -= OnErrorClosed;
                    }   
                }
                base.Dispose(isDisposing);
            }

            #region IDataGridViewEditingControl

            /// <summary>
            /// Gets/Sets the DataGridView hosting this control.
            /// </summary>
            public DataGridView EditingControlDataGridView { get; set; }

            /// <summary>
            /// Gets/Sets the flag indicating whether the value has been modified.
            /// </summary>
            public bool EditingControlValueChanged { get; set; }

            /// <summary>
            /// Gets the cursor used over the editing panel.
            /// </summary>
            public Cursor EditingPanelCursor
            {
                get { return Cursor; }
            }

            /// <summary>
            /// Gets/Sets the formatted value - the value displayed in the ComboBox
            /// </summary>
            public object EditingControlFormattedValue
            {
                get { return Text; }
                // A null formatted value sets Text to null rather than to a string.
                set { Text = value != null ? value.ToString() : null; }
            }

            /// <summary>
            /// Gets/Sets the RowIndex for the row containing this control
            /// </summary>
            public int EditingControlRowIndex { get; set; }

            /// <summary>
            /// The ComboBox doesn't need to reposition itself when the value changes, so this returns false
            /// </summary>
            public bool RepositionEditingControlOnValueChange
            {
                get { return false; }
            }

            /// <summary>
            /// Applies the cell's font and colors to the control
            /// </summary>
            public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
            {
                Font = dataGridViewCellStyle.Font;
                ForeColor = dataGridViewCellStyle.ForeColor;
                BackColor = dataGridViewCellStyle.BackColor;
            }

            /// <summary>
            /// Determines which keystrokes we wish to receive ourselves, as opposed to the DataGridView receiving them.
            /// </summary>
            /// <param name="keyData">The keys the DataGridView wants to have which may or may not be overridden</param>
            /// <param name="dataGridViewWantsInputKey">True if the DataGridView wants to receive inputs, false otherwise</param>
            /// <returns>A bool indicating if you wish to receive this keystroke instead</returns>
            public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
            {
                // F4 and the navigation keys always stay with the combo box; other keys go to it
                // only when the grid does not want them.
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.F4:
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Home:
                    case Keys.End:
                    case Keys.PageDown:
                    case Keys.PageUp:
                        return true;
                    default:
                        return !dataGridViewWantsInputKey;
                }
            }

            /// <summary>
            /// Gets the cell in formatted value representation, as required by EditingControlFormattedValue (the entire cell value is represented as a string in this instance because we are using a ComboBox to edit it)
            /// </summary>
            /// <returns>A formatted value of the cell in string form</returns>
            public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
            {
                return EditingControlFormattedValue;
            }

            /// <summary>
            /// Prepares the control for editing; nothing is needed here
            /// </summary>
            public void PrepareEditingControlForEdit(bool selectAll)
            {
            }

            #endregion
        }
    }
}
