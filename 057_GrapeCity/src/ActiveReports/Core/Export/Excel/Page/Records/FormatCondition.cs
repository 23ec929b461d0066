/*
 * Wraps one conditional-format adapter. Borders, font and interior are returned as new wrappers on
 * each read. The formulas, type and operator are read-only here, and the only way to change them
 * is Modify, which passes all four values to the adapter in one call.
 */
using GrapeCity.SharpCells;
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class FormatCondition
    {
        private FormatConditionAdapter _FormatCondition;

        internal FormatCondition(FormatConditionAdapter FormatCondition)
        {
            _FormatCondition = FormatCondition;
        }

        public BorderCollection Borders
        {
            get
            {
                return new BorderCollection(_FormatCondition.Borders);
            }
        }
        
        public FontFormat Font
        {
            get
            {
                return new FontFormat(_FormatCondition.Font);
            }
        }

        public string Formula1
        {
            get
            {
                return _FormatCondition.Formula1;
            }
        }

        public string Formula2
        {
            get
            {
                return _FormatCondition.Formula2;
            }
        }

        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(_FormatCondition.Interior);
            }
        }

        public FormatConditionType Type
        {
            get
            {
                return _FormatCondition.Type;
            }
        }

        public FormatConditionOperator Operator
        {
            get
            {
                return _FormatCondition.Operator;
            }
        }

        /// <summary>
        /// All four arguments are forwarded together, and this class offers no way to change one of
        /// them alone. A caller wanting to change only the operator can pass Type, Formula1 and
        /// Formula2 as read from this object.
        /// </summary>
        public void Modify(FormatConditionType t, FormatConditionOperator o, string formula1, string formula2)
        {
            _FormatCondition.Modify(t, o, formula1, formula2);
        }
    }
}
