/*
 * Exposes one report-model parameter as an editable row in the designer's parameter list. Every
 * property setter follows the same path: it compares the new value with the model's current value
 * and stops if they are equal. Otherwise it writes the model inside a ComponentUpdate scope built
 * from the owner's report and descriptor, then calls RaiseItemChanged so the owning collection
 * reports the row as changed. DataType maps between a design-side enum and the model's DataType
 * plus DateOnly pair, and some setters reset settings that depend on them. Prompt is read and
 * written through the report's localization helpers, keyed by the parameter name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// A wrapper clase for a ReportParameter in the report model
    /// </summary>
    internal sealed class DesignReportParameter
    {
        //the description for a reportparameter
        private ReportParameter _realReportParameter;

        //set to readonly if the _realparameter is null
        private bool _isReadonly = false;

        // report 
        private Report _report;


        //is new : if it's newly added to the list
        private bool isNew;

        // the owner
        private readonly DesignReportParameterCollection owner;

        /// <summary>
        /// The property name for the DisplayMember
        /// </summary>
        public const string DisplayMemberPropertyName = "Name";

        // the default constructor
        public DesignReportParameter()
        {
            // A wrapper built this way has no owner or report; DisplayFormat is the only setter
            // that checks for a missing owner.
            _realReportParameter = new ReportParameter();
            _isReadonly = false;
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        public DesignReportParameter(Report a, DesignReportParameterCollection b, ReportParameter c, bool d)
        {
            if (b == null)
            {
                throw new ArgumentNullException("owner");
            }

            owner = b;
            // The report is stored without a check; Prompt passes it to the localization helpers.
            _report = a;

            // A null parameter marks the wrapper as new, and a fresh underlying parameter is
            // created for it.
            if (c != null)
            {
                isNew = false;
                _realReportParameter = c;
            }
            else
            {
                isNew = true;
                _realReportParameter = new ReportParameter();
            }

            // d only sets the IsReadonly flag; no member of this class reads that flag.
            _isReadonly = d;
        }

        /// <summary>
        /// Whether is ReadOnly
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                return _isReadonly;
            }
            //we need a set method for some cases
            set
            {
                _isReadonly = value;
            }
        }

        /// <summary>
        /// Whether this instance is new
        /// </summary>
        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        /// <summary>
        /// The mapping Name for PropertyGrid
        /// </summary>
        public string Name
        {
            get
            {
                return _realReportParameter.Name;
            }
            set
            {
                // Name also forms the key Name + ".Prompt" that Prompt uses, so renaming changes
                // which localized entry Prompt reads.
                if (_realReportParameter.Name != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.Name = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        /// <summary>
        /// The display format
        /// </summary>
        [Editor(typeof(DateFormatUITypeEditor), typeof(UITypeEditor))]
        public string DisplayFormat
        {
            get
            {
                return _realReportParameter.DisplayFormat;
            }
            set
            {
                if (_realReportParameter.DisplayFormat != value)
                {
                    // Without an owner there is no report or descriptor for a ComponentUpdate, so
                    // the value is written directly and no change notification is raised.
                    if (owner == null)
                    {
                        _realReportParameter.DisplayFormat = value;
                        return;
                    }

                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.DisplayFormat = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        /// <summary>
        /// whether allow null
        /// </summary>
        public bool AllowBlank
        {
            get
            {
                return _realReportParameter.AllowBlank;
            }
            set
            {
                if (_realReportParameter.AllowBlank != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.AllowBlank = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        internal static ReportParameterDesignDataType ConvertFromParameterDataType(ReportParameterDataType dataType, bool dateOnly)
        {
            // Date and DateTime both come from the model's DateTime, and the DateOnly flag tells
            // them apart; for example, (DateTime, true) gives Date. Any type not listed falls back
            // to String.
            switch (dataType)
            {
                case ReportParameterDataType.Boolean:
                    return ReportParameterDesignDataType.Boolean;
                case ReportParameterDataType.Float:
                    return ReportParameterDesignDataType.Float;
                case ReportParameterDataType.String:
                    return ReportParameterDesignDataType.String;
                case ReportParameterDataType.Integer:
                    return ReportParameterDesignDataType.Integer;
                case ReportParameterDataType.DateTime:
                    if (dateOnly)
                        return ReportParameterDesignDataType.Date;
                    else
                        return ReportParameterDesignDataType.DateTime;
                default:
                    return ReportParameterDesignDataType.String;
            }
        }

        private ReportParameterDataType ConvertToParameterDataType(ReportParameterDesignDataType reportParameterDesignDataType, out bool dateOnly)
        {
            // The starting values are String with dateOnly true, so every type other than
            // DateTime, including values not listed, reports dateOnly true; for example, Integer
            // gives (Integer, true) and DateTime gives (DateTime, false).
            ReportParameterDataType productType = ReportParameterDataType.String;
            dateOnly = true;
            switch (reportParameterDesignDataType)
            {
                case ReportParameterDesignDataType.Boolean:
                    productType = ReportParameterDataType.Boolean;
                    break;

                case ReportParameterDesignDataType.Integer:
                    productType = ReportParameterDataType.Integer;
                    break;

                case ReportParameterDesignDataType.String:
                    productType = ReportParameterDataType.String;
                    break;

                case ReportParameterDesignDataType.Float:
                    productType = ReportParameterDataType.Float;
                    break;

                //DateTime and Date are defined in same type , but not wth in DateOnly
                case ReportParameterDesignDataType.Date:
                    productType = ReportParameterDataType.DateTime;
                    break;

                case ReportParameterDesignDataType.DateTime:
                    dateOnly = false;
                    productType = ReportParameterDataType.DateTime;
                    break;
            }

            return productType;
        }

        /// <summary>
        /// The data type
        /// </summary>
        public ReportParameterDesignDataType DataType
        {
            get
            {
                return ConvertFromParameterDataType(_realReportParameter.DataType, _realReportParameter.DateOnly);        
            }
            set
            {
                ReportParameterDataType pDataType;
                bool dateOnly;
                pDataType = ConvertToParameterDataType(value, out dateOnly);// we need distinguish DateTime and Date

                // Both parts are compared so that a switch between Date and DateTime, which keeps
                // DataType at DateTime and only flips DateOnly, still counts as a change.
                if ((_realReportParameter.DataType != pDataType)
                    || (_realReportParameter.DateOnly != dateOnly))// they're different
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.DataType = pDataType;
                        _realReportParameter.DateOnly = dateOnly;

                        // DisplayFormat uses a date-format editor, so it is kept only for Date and
                        // DateTime, which both map to the model's DateTime; any other type clears
                        // it.
                        if (pDataType != ReportParameterDataType.DateTime)
                            _realReportParameter.DisplayFormat = null;

                        // AllowBlank and Multiline are reset for non-string types. These writes go
                        // straight to the model rather than through the wrapper's setters, so they
                        // share this ComponentUpdate and the single RaiseItemChanged below.
                        if (pDataType != ReportParameterDataType.String)
                            _realReportParameter.AllowBlank = _realReportParameter.Multiline = false;
                    }
                    RaiseItemChanged();
                }
            }
        }

        /// <summary>
        /// The Default Value
        /// </summary>
        public DefaultValue DefaultValue
        {
            get
            {
                return _realReportParameter.DefaultValue;
            }
        }

        ///<summary>
        /// Whether support multi-value in expression
        ///</summary>
        public bool MultiValue
        {
            get
            {
                return _realReportParameter.MultiValue;
            }
            set
            {
                if (_realReportParameter.MultiValue != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.MultiValue = value;
                        // Turning MultiValue on forces AllowBlank, Nullable and Multiline off
                        // through the wrapper's own setters. Each one that actually changes opens
                        // its own ComponentUpdate inside this one and raises its own item change
                        // before the one below. Turning MultiValue off restores none of them.
                        if (value)
                        {
                            this.AllowBlank = false;
                            this.Nullable = false;
                            this.Multiline = false;
                        }
                    }
                    RaiseItemChanged();
                }
            }
        }

        /// <summary>
        /// The Multiline
        /// </summary>
        public bool Multiline
        {
            get { return _realReportParameter.Multiline; }
            set
            {
                if (_realReportParameter.Multiline != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.Multiline = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        ///<summary>
        ///hidden
        ///</summary>
        public bool Hidden
        {
            get
            {
                return _realReportParameter.Hidden;
            }
            set
            {
                if (_realReportParameter.Hidden != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.Hidden = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        ///<summary>
        ///Whether allowed null 
        ///</summary>
        public bool Nullable
        {
            get
            {
                return _realReportParameter.Nullable;
            }
            set
            {
                if (_realReportParameter.Nullable != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.Nullable = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        /// <summary>
        /// Prompt
        /// </summary>
        [TypeConverter(typeof(Tools.AnyStringExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo Prompt
        {
            get
            {
                // The localized value is looked up under Name + ".Prompt", with the model's Prompt
                // and ExpressionInfo.FromString passed along; a null result becomes
                // ExpressionInfo.EmptyString, so this getter never returns null.
                var locName = _realReportParameter.Name + ".Prompt";
                return RomUtils.GetLocalizedValue<ExpressionInfo>(_report, locName, _realReportParameter.Prompt, ExpressionInfo.FromString)
                    ?? ExpressionInfo.EmptyString;
            }
            set
            {
                // Values are compared as strings against the model's own Prompt, not against the
                // localized value the getter may return; two nulls count as equal.
                if (_realReportParameter.Prompt?.ToString() == value?.ToString())
                    return;// no change
                using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                {
                    var locName = _realReportParameter.Name + ".Prompt";
                    // The model's Prompt is written only if the localized store did not take the
                    // value or the model Prompt is still empty. For example, with model Prompt
                    // "Year" and SetLocalizedValue returning true, the model keeps "Year" and the
                    // new text lives only in the localized entry.
                    if (!RomUtils.SetLocalizedValue(_report, locName, value) ||
                        string.IsNullOrEmpty((string)_realReportParameter.Prompt))
                    {
                        _realReportParameter.Prompt = value;
                    }
                }
                // The row is reported as changed whenever the value differed, even when only the
                // localized entry was written.
                RaiseItemChanged();
            }
        }

        /// <summary>
        /// Default value for all option
        /// </summary>
        [TypeConverter(typeof(Tools.StringExpressionInfoConverter))]
        [Editor(typeof(Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        public ExpressionInfo SelectAllValue
        {
            get
            {
                return _realReportParameter.SelectAllValue;
            }
            set
            {
                // Unlike Prompt, this uses ExpressionInfo's != operator rather than comparing
                // string forms.
                if (_realReportParameter.SelectAllValue != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.SelectAllValue = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        ///<summary>
        /// Used in query type
        ///</summary>
        public ReportParameterUsedInQuery UsedInQuery
        {
            get
            {
                return _realReportParameter.UsedInQuery;
            }
            set
            {
                if (_realReportParameter.UsedInQuery != value)
                {
                    using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realReportParameter.UsedInQuery = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        ///<summary>
        /// valid values for this parameter
        ///</summary>
        public ValidValues ValidValues
        {
            get
            {
                return _realReportParameter.ValidValues;
            }
        }

        private void RaiseItemChanged()
        {
            // A wrapper made with the default constructor has no owner, so notification is
            // skipped.
            if (owner != null)
            {
                owner.NotifyListItemChanged(this);
            }
        }

        /// <summary>
        /// Converter
        /// </summary>
        /// <param name="a"></param>
        public static explicit operator ReportParameter(DesignReportParameter a)
        {
            // Returns the model parameter held by this wrapper, for code that works with the
            // report model directly.
            return a._realReportParameter;
        }
    }
}
