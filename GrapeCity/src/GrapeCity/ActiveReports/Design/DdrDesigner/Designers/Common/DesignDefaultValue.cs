/*
 * Designer wrapper for a default value. It pairs a wrapped data-set reference with a wrapped
 * expression collection and classifies the default as query-based, predefined or none. Reset
 * empties the values and clears the reference's name and value field.
 */
using System;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal class DesignDefaultValue : ItemDesignerBase<DefaultValue>
    {
        public DesignDefaultValue(DefaultValue value)
            : base(value)
        {
            Values = new DesignExpressionCollection(value.Values);
            DataSetReference = new DesignDataSetReference(value.DataSetReference);

            AddProperty(this, x => x.DataSetReference);
            AddProperty(this, x => x.Values);
        }

        public DefaultValueType Type
        {
            // Query settings take precedence: a reference naming data set "Orders" with two values
            // still reports FromQuery, while no query fields and zero values give None.
            get
            {
                if (Component != null)
                {
                    if (IsFromQuery(Component))
                        return DefaultValueType.FromQuery;

                    return Component.Values.Count > 0 ? DefaultValueType.Predefined : DefaultValueType.None;
                }

                return DefaultValueType.None;
            }
        }

        public DesignDataSetReference DataSetReference { get; }

        public DesignExpressionCollection Values { get; }

        /// <summary>
        /// True when any of the three reference fields differs from string.Empty; a null field also
        /// counts as different.
        /// </summary>
        private static bool IsFromQuery(DefaultValue cp)
            => cp.DataSetReference.DataSetName != string.Empty ||
               cp.DataSetReference.LabelField != string.Empty || 
               cp.DataSetReference.ValueField != string.Empty;

        public void Reset()
        {
            // Clearing goes through the wrapper and the descriptor setters rather than editing the
            // model directly.
            Values.ClearWithNotify();
            DataSetReference.ValueField = null!;
            DataSetReference.DataSetName = null!;
        }
    }
}
