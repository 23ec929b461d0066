/*
 * An InvalidOperationException subtype that can carry the operation name and its operand list. The
 * four-argument constructor stores both in the exception's Data dictionary, and the two read-only
 * properties read them back from there.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    /// <summary>
    /// Represents exception raised when input variant is not compliant with its operation.
    /// </summary>
    public sealed class InvalidVariantOperationException : InvalidOperationException
    {
        #region Constructors

        public InvalidVariantOperationException() : base() { }
        public InvalidVariantOperationException(string message) : base(message) { }
        public InvalidVariantOperationException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Only this constructor fills the two Data keys. After the other constructors, the
        /// properties have no stored entry to read.
        /// </summary>
        public InvalidVariantOperationException(string message, string OperationName, List<Variant> Operands) : base(message)
        {
            this.Data.Add("OperationName", OperationName);
            this.Data.Add("Operands", Operands);
        }

        #endregion


        #region Public Properties

        public string OperationName => this.Data["OperationName"].ToString();
        /// <summary>
        /// Hands back the same list object the constructor stored.
        /// </summary>
        public List<Variant> Operands => (List<Variant>)this.Data["Operands"];

        #endregion
    }
}
