/*
 * Wraps one report Parameter so a designer grid can edit it as plain strings, while each effective
 * edit lands on the model parameter. Name passes straight through; Value and Omit are
 * ExpressionInfo in the model, read by cast and written through StringExpressionInfoConverter.
 * Each setter skips unchanged input and otherwise reports a change on the owner component. The
 * IEditableObject members snapshot the three values at BeginEdit and restore them on CancelEdit.
 * When editing ends on a row whose name is still empty, the owning DesignParameterCollection drops
 * that row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies
{
    internal class DesignParameter : IEditableObject
    {
        /// <summary>
        /// The model object that every property reads and writes; the explicit conversion below
        /// hands it out.
        /// </summary>
        private readonly Parameter _realParameter;
        private readonly IComponent _ownerComponent;
        private readonly DesignParameterCollection _ownerCollection;

        /// <summary>
        /// Set by the first BeginEdit so that a repeated BeginEdit keeps the original snapshot;
        /// cleared by EndEdit and CancelEdit.
        /// </summary>
        private bool editing;
        private string oldName;
        private string oldValue;
        private string oldOmit;

        public DesignParameter(Parameter realParameter, IComponent ownerComponent,
            DesignParameterCollection ownerCollection)
        {
            if (realParameter == null)
                throw new ArgumentNullException("realParameter");
            if (ownerComponent == null)
                throw new ArgumentNullException("ownerComponent");
            _realParameter = realParameter;
            _ownerComponent = ownerComponent;
            _ownerCollection = ownerCollection;
        }

        /// <summary>
        /// Lets DesignParameterCollection put the wrapped Parameter, not the wrapper, into the
        /// model collection.
        /// </summary>
        public static explicit operator Parameter(DesignParameter designElement)
        {
            return designElement._realParameter;
        }

        public string Name
        {
            get { return _realParameter.Name; }
            set
            {
                // Ordinal comparison; assigning the same name raises no change notification.
                if (String.Equals(_realParameter.Name, value))
                    return;
                _realParameter.Name = value;
                RaiseComponentChanged();
            }
        }

        public string Omit
        {
            get { return (string)_realParameter.Omit; }
            set
            {
                // The string is cast to ExpressionInfo for the comparison; when the two compare
                // equal, nothing is written or reported.
                if (_realParameter.Omit == (Enterprise.Data.Expressions.ExpressionInfo)value)
                    return;
                this.SetOmit(value);
                RaiseComponentChanged();
            }
        }

        public string Value
        {
            get { return (string)_realParameter.Value; }
            set
            {
                if (_realParameter.Value == (Enterprise.Data.Expressions.ExpressionInfo)value)
                    return;
                this.SetValue(value);
                RaiseComponentChanged();
            }
        }

        /// <summary>
        /// Parses the grid text with StringExpressionInfoConverter rather than with the cast used
        /// when comparing.
        /// </summary>
        private void SetValue(string value)
        {
            TypeConverter converter = new StringExpressionInfoConverter();
            _realParameter.Value = (Enterprise.Data.Expressions.ExpressionInfo)converter.ConvertFromString(value);
        }

        private void SetOmit(string value)
        {
            TypeConverter converter = new StringExpressionInfoConverter();
            _realParameter.Omit = (Enterprise.Data.Expressions.ExpressionInfo)converter.ConvertFromString(value);
        }

        /// <summary>
        /// Reports a general change on the owner, with no member or values, and only when the owner
        /// is sited and its site offers IComponentChangeService; otherwise the edit goes
        /// unreported.
        /// </summary>
        private void RaiseComponentChanged()
        {
            if (_ownerComponent.Site != null)
            {
                IComponentChangeService changeService = _ownerComponent.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (changeService != null)
                    changeService.OnComponentChanged(_ownerComponent, null, null, null);
            }
        }

        #region IEditableObject

        public void EndEdit()
        {
            this.editing = false;
            // An unnamed parameter, such as a fresh row from AddNew, is not kept once editing
            // ends.
            if (_realParameter.Name == null || _realParameter.Name.Length == 0)
            {
                // If the parameter has no name, then remove.
                _ownerCollection.Remove(this);
            }
        }

        public void CancelEdit()
        {
            this.editing = false;
            if (_realParameter.Name == null || _realParameter.Name.Length == 0)
            {
                // If the parameter has no name, then remove.
                _ownerCollection.Remove(this);
            }
            else
            {
                // Otherwise return the old values.
                _realParameter.Name = this.oldName;
                // Restoring writes to the model directly, so no component-changed notification is
                // raised for the revert.
                this.SetValue(oldValue);
                this.SetOmit(oldOmit);
            }
        }

        public void BeginEdit()
        {
            // Only the first BeginEdit of an edit session takes the snapshot.
            if (this.editing)
                return;

            this.editing = true;
            this.oldName = _realParameter.Name;
            this.oldValue = (string)_realParameter.Value;
            this.oldOmit = (string)_realParameter.Omit;
        }

        #endregion
    }
}
