/*
 * Shared coders that map Length and ExpressionInfo values to and from Value2 through their string
 * form. The DefZero and DefEmpty variants encode a default value as Undefined and decode a
 * NullValue back to that default.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class CommonCoders
    {
        public static readonly Coder2<Length> Length = new Coder2<Length>(value => Coders.String.Encode(value.ToString()), encoded => (Length)Coders.String.Decode(encoded));
        /// <summary>
        /// For example, Length.Zero or an invalid Length encodes as Undefined, and decoding a
        /// NullValue gives Length.Zero; any other value round-trips through its string text.
        /// </summary>
        public static readonly Coder2<Length> LengthDefZero = new Coder2<Length>(value => value.IsValid && !value.IsZero ? Coders.String.Encode(value.ToString()) : (Value2)ValueFactory.Undefined, encoded => !(encoded is NullValue) ? (Length)Coders.String.Decode(encoded) : GrapeCity.ActiveReports.PageReportModel.Length.Zero);
        /// <summary>
        /// An empty-string expression encodes as Undefined, and a NullValue decodes to
        /// ExpressionInfo.EmptyString.
        /// </summary>
        public static readonly Coder2<ExpressionInfo> ExpressionDefEmpty = new Coder2<ExpressionInfo>(value => !value.IsEmptyString ? Coders.String.Encode(value.ToString()) : (Value2)ValueFactory.Undefined, encoded => !(encoded is NullValue) ? (ExpressionInfo)Coders.String.Decode(encoded) : ExpressionInfo.EmptyString);
        public static readonly Coder2<ExpressionInfo> Expression = new Coder2<ExpressionInfo>(value => Coders.String.Encode(value.ToString()), encoded => (ExpressionInfo)Coders.String.Decode(encoded));
    }
}
