/*
 * Holds a name/value pair of expressions and validates both. DataValueCollection adds AddRange on
 * top of Collection<T>.
 */
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public sealed class DataValue : IValidateable
    {
        /// <summary>
        /// Both start as EmptyString, but the setters accept null unchanged. That is why Validate
        /// tests each expression for null first.
        /// </summary>
        private ExpressionInfo _name = ExpressionInfo.EmptyString;
        private ExpressionInfo _value = ExpressionInfo.EmptyString;

        public DataValue()
        {
        }

        public ExpressionInfo Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public ExpressionInfo Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            ArrayList validationEntries = new ArrayList();
            // A null Value or Name is skipped without any entry. A non-null one is passed to
            // AddExpressionWarning together with its expression text.
            if (Value != null)
                ReportComponentValidation.AddExpressionWarning(Value, validationEntries, context, "InvalidUnnamedElementExpression", new object[] { "DataValue", "Value", Value.Expression }, this);
            if (Name != null)
                ReportComponentValidation.AddExpressionWarning(Name, validationEntries, context, "InvalidUnnamedElementExpression", new object[] { "DataValue", "Name", Name.Expression }, this);
            return (ValidationEntry[])validationEntries.ToArray(typeof(ValidationEntry));
        }
    }

    [Serializable]
    public sealed class DataValueCollection : System.Collections.ObjectModel.Collection<DataValue>
    {
        public DataValueCollection()
        {
        }

        /// <summary>
        /// A null source is ignored rather than throwing. Otherwise each item is appended in order
        /// through Add, and duplicates and null items are kept as given.
        /// </summary>
        public void AddRange(IEnumerable<DataValue> collection)
        {

            if (collection == null)
            {
                return;
            }

            foreach (DataValue value in collection)
            {
                this.Add(value);
            }
        }
    }
}
