/*
 * Wraps a report Parameter as an editable grid row whose Name and Value read and write the wrapped
 * Parameter directly. Value is shown as a string and parsed back into an ExpressionInfo through
 * the converter. Each property set tells the owning binding list that the row changed. BeginEdit
 * snapshots Name and Value, CancelEdit restores them or drops a new row, and EndEdit keeps the
 * current values.
 */
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class ParameterWrapper : IEditableObject
    {
        /// <summary>
        /// All property reads and writes go straight to this object, so edits reach the report
        /// model at once, not on EndEdit.
        /// </summary>
        private Parameter _realParameter;
        private readonly ParameterCollectionBindingList _owner;
        private VariantExpressionInfoConverter _converter;
        private bool isNew;
        #region " Constructors "

        /// <summary>
        /// Leaves _owner null, so RaiseItemChanged then sends no notification.
        /// </summary>
        private ParameterWrapper()
        {
            editing = false;
            this._realParameter = new Parameter();
            _converter = new VariantExpressionInfoConverter();
        }

        public ParameterWrapper(ParameterCollectionBindingList owner, Parameter parameter)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("component");
            }

            _owner = owner;
            // A null parameter marks a row the grid is adding; it gets a fresh Parameter.
            this._realParameter = parameter ?? new Parameter();
            // Only a wrapper without an existing parameter starts as new; cancelling an edit of an
            // existing parameter restores it.
            isNew = parameter == null;
            _converter = new VariantExpressionInfoConverter();
        }
        #endregion

        #region Properties


        public bool IsNew
        {
            get { return isNew; }
        }

        public const string NameProperty = "Name";
        public const string ValueProperty = "Value";


        public static string NameColumnHeaderText
        {
            get { return Common.ParameterNameColumnHeaderText; }
        }

        public static string ValueColumnHeaderText
        {
            get { return Common.ParameterValueColumnHeaderText; }
        }

        public string Value
        {
            // The converter turns the ExpressionInfo into display text; a non-string result
            // becomes null through the as cast.
            get { return this._converter.ConvertTo(this._realParameter.Value, typeof(string)) as string; }
            set
            {
                // Text the converter does not turn into an ExpressionInfo stores null, through the
                // as cast.
                this._realParameter.Value = _converter.ConvertFrom(value) as ExpressionInfo;
                RaiseItemChanged();
            }
        }

        public string Name
        {
            get { return this._realParameter.Name; }
            set
            {
                this._realParameter.Name = value;
                RaiseItemChanged();
            }
        }

        private void RaiseItemChanged()
        {
            if (_owner != null)
                _owner.NotifyListItemChanged(this);
        }
        #endregion

        public static explicit operator Parameter(ParameterWrapper parameter)
        {
            return parameter._realParameter;
        }

        /// <summary>
        /// Set by the first BeginEdit and cleared by EndEdit or CancelEdit.
        /// </summary>
        private bool editing;
        /// <summary>
        /// Snapshot taken by BeginEdit and written back by CancelEdit.
        /// </summary>
        private ExpressionInfo? _oldParameterValue;
        private string? _oldParameterName;

        #region IEditableObject Members

        public void EndEdit()
        {
            // After this, CancelEdit restores values instead of removing the row.
            isNew = false;
            editing = false;
        }

        public void CancelEdit()
        {
            // Read before clearing, because the restore below depends on whether an edit was open.
            bool wasEditing = editing;
            editing = false;
            // New rows are dropped; other rows being edited get back the Name and Value captured
            // by the first BeginEdit.
            if (isNew)
            {
                _owner.Remove(this);
                return;
            }

            if (!wasEditing)
            {
                return;
            }

            _realParameter.Value = this._oldParameterValue;
            _realParameter.Name = this._oldParameterName;
        }

        public void BeginEdit()
        {
            // Repeated BeginEdit calls are ignored, so the snapshot keeps the values from before
            // the first one.
            if (editing)
            {
                return;
            }

            editing = true;
            _oldParameterName = this._realParameter.Name;
            _oldParameterValue = this._realParameter.Value;
        }

        #endregion
    }
}
