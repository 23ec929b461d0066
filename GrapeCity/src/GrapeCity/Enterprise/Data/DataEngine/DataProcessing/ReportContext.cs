/*
 * Holds the inputs a report run passes around. ReportContext pairs an optional record-set provider
 * with an optional expression context. DataParameter pairs a name with any value, and it compares
 * and hashes by both fields.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    public sealed class ReportContext
    {
        public readonly RecordSetProvider? DataSets;
        public readonly GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext? ExpressionContext;

        public ReportContext(RecordSetProvider? dataSets, GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.IExpressionContext? expressionContext = null)
        {
            this.DataSets = dataSets;
            this.ExpressionContext = expressionContext;
        }
    }

    public struct DataParameter : IEquatable<DataParameter>
    {
        public readonly string Name;
        public readonly object? Value;

        public DataParameter(string name, object? value)
        {
            // Empty names are rejected as well as null ones, both with ArgumentNullException. A
            // default(DataParameter) still has a null Name, which Equals and GetHashCode both
            // tolerate.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            this.Name = name;
            this.Value = value;
        }

        public bool Equals(DataParameter other)
        {
            return object.Equals(this.Name, other.Name) && object.Equals(this.Value, other.Value);
        }

        public override bool Equals(object? obj)
        {
            return obj is DataParameter other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return (this.Name != null ? this.Name.GetHashCode() : 0) ^ (this.Value != null ? this.Value.GetHashCode() : 0);
        }
    }
}
