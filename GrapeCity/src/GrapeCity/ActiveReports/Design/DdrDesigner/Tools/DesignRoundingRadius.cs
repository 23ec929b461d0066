/*
 * Holds five corner-radius expressions in a mutable designer object: a default and one for each
 * corner. It converts implicitly to the model's rounding-radius type, copying only the non-null
 * expressions. Equality is defined through CompareTo, which compares the fields one by one in a
 * fixed order. The hash combines the hashes of all five fields.
 */
using GrapeCity.Enterprise.Data.Expressions;
using NetRadius = GrapeCity.ActiveReports.PageReportModel.RoundingRadius;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    public class DesignRoundingRadius : System.IComparable
    {
        private ExpressionInfo radiusDefault;
        private ExpressionInfo radiusTopLeft;
        private ExpressionInfo radiusTopRight;
        private ExpressionInfo radiusBottomLeft;
        private ExpressionInfo radiusBottomRight;

        public DesignRoundingRadius(
            ExpressionInfo radiusDefault, 
            ExpressionInfo radiusTopLeft, 
            ExpressionInfo radiusTopRight, 
            ExpressionInfo radiusBottomLeft, 
            ExpressionInfo radiusBottomRight)
        {
            this.radiusDefault = radiusDefault;
            this.radiusTopLeft = radiusTopLeft;
            this.radiusTopRight = radiusTopRight;
            this.radiusBottomLeft = radiusBottomLeft;
            this.radiusBottomRight = radiusBottomRight;
        }


        /// <summary>
        /// Only the default radius is supplied. Each corner gets its own expression parsed from
        /// empty text with a string result type, so no corner starts as null.
        /// </summary>
        public DesignRoundingRadius(ExpressionInfo radiusDefault)
            : this(
                  radiusDefault,
                  ExpressionInfo.Parse(string.Empty, ExpressionResultType.String),
                  ExpressionInfo.Parse(string.Empty, ExpressionResultType.String),
                  ExpressionInfo.Parse(string.Empty, ExpressionResultType.String),
                  ExpressionInfo.Parse(string.Empty, ExpressionResultType.String))
        {
        }

        public ExpressionInfo Default { get { return radiusDefault; } set { radiusDefault = value; } }
        public ExpressionInfo TopLeft { get { return radiusTopLeft; } set { radiusTopLeft = value; } }
        public ExpressionInfo TopRight { get { return radiusTopRight; } set { radiusTopRight = value; } }
        public ExpressionInfo BottomLeft { get { return radiusBottomLeft; } set { radiusBottomLeft = value; } }
        public ExpressionInfo BottomRight { get { return radiusBottomRight; } set { radiusBottomRight = value; } }

        /// <summary>
        /// Builds a new model radius and assigns each non-null property. A null property is skipped
        /// rather than written, so that corner keeps whatever value the new model object starts
        /// with.
        /// </summary>
        public static implicit operator NetRadius(DesignRoundingRadius designRadius)
        {
            var radius = new NetRadius();
            if (designRadius.Default != null)
                radius.Default = designRadius.Default;
            if (designRadius.TopLeft != null)
                radius.TopLeft = designRadius.TopLeft;
            if (designRadius.TopRight != null)
                radius.TopRight = designRadius.TopRight;
            if (designRadius.BottomLeft != null)
                radius.BottomLeft = designRadius.BottomLeft;
            if (designRadius.BottomRight != null)
                radius.BottomRight = designRadius.BottomRight;
            return radius;
        }

        /// <summary>
        /// Any object that is not a DesignRoundingRadius, including null, compares as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is DesignRoundingRadius)) return -1;
            return CompareTo((DesignRoundingRadius)obj);
        }

        /// <summary>
        /// Compares the fields in the order Default, TopLeft, TopRight, BottomLeft, BottomRight and
        /// keeps the first nonzero result. A null field on this instance gives -1 at once, without
        /// looking at the other side. For example, if the defaults are equal and TopLeft compares
        /// as 1, the result is 1 and the remaining corners are never compared.
        /// </summary>
        public int CompareTo(DesignRoundingRadius other)
        {
            int result = Default == null ? -1 : Default.CompareTo(other.Default);
            if (result == 0)
                result = TopLeft == null ? -1 : TopLeft.CompareTo(other.TopLeft);
            if (result == 0)
                result = TopRight == null ? -1 : TopRight.CompareTo(other.TopRight);
            if (result == 0)
                result = BottomLeft == null ? -1 : BottomLeft.CompareTo(other.BottomLeft);
            if (result == 0)
                result = BottomRight == null ? -1 : BottomRight.CompareTo(other.BottomRight);

            return result;
        }

        /// <summary>
        /// Two objects are equal exactly when CompareTo returns zero, so equality follows the same
        /// field order and null handling.
        /// </summary>
        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // Each null field is replaced by a fixed literal before hashing, and the five hashes
            // are combined with XOR.
            return (Default ?? "\"\"") .GetHashCode()
                 ^ (TopLeft ?? "\"\"").GetHashCode()
                 ^ (TopRight ?? "\"\"").GetHashCode()
                 ^ (BottomLeft ?? "\"\"").GetHashCode()
                 ^ (BottomRight ?? "\"\"").GetHashCode();
        }
    }
}
