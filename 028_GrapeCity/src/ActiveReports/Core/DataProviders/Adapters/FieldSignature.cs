/*
 * Pairs a field name with its data type, and the constructor rejects null for either. ToString
 * writes the name followed by the type in parentheses, so a field Qty of type int prints
 * 'Qty(System.Int32)'.
 */
using System;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// Equality and the hash both use only the field name. Two signatures with the same name and
    /// different types are equal and hash alike.
    /// </summary>
    internal struct FieldSignature
    {
        private readonly string fieldName;
        private readonly Type dataType;

        public FieldSignature(string fieldName, Type dataType)
        {
            if (fieldName == null)
            {
                throw new ArgumentNullException("fieldName");
            }

            if (dataType == null)
            {
                throw new ArgumentNullException("dataType");
            }

            this.fieldName = fieldName;
            this.dataType = dataType;
        }

        public string FieldName => fieldName;

        public Type DataType => dataType;

        public override string ToString()
        {
            return FieldName + "(" + DataType.ToString() + ")";
        }

        public override bool Equals(object obj)
        {
            bool retVal;
            // Null, or an object of any other type, is unequal; a boxed FieldSignature is unboxed
            // and compared by name.
            if (obj is FieldSignature)
            {
                retVal = Equals((FieldSignature)obj);
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        private bool Equals(FieldSignature other)
        {
            // String == is ordinal and case-sensitive, so 'Qty' and 'qty' are different
            // signatures.
            return other.FieldName == FieldName;
        }

        public override int GetHashCode()
        {
            return FieldName.GetHashCode();
        }
    }
}
