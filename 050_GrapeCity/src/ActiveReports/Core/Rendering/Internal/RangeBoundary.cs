/*
 * Describes one bucket of a rule as either a single matching value or a numeric interval, each
 * carrying the result T that applies when a value falls inside it. The two Create overloads choose
 * the private subclass, and callers test membership with IsInRange and read Start, Middle and End.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class RangeBoundary<T>
    {
        public static RangeBoundary<T> Create(object boundary, T value)
        {
            return new ValueBoundary(boundary, value);
        }

        public static RangeBoundary<T> Create(double start, double end, bool startIncluded, bool endIncluded, T value)
        {
            return new IntervalBoundary(start, end, startIncluded, endIncluded, value);
        }

        public abstract T Value { get; }

        public abstract bool IsScalar { get; }

        public abstract object Start { get; }

        public abstract object Middle { get; }

        public abstract object End { get; }

        public abstract bool IsInRange(object value);

        /// <summary>
        /// Matches by equality with the one stored object; Start, Middle and End all return that
        /// object, and a null boundary matches nothing, not even null.
        /// </summary>
        private class ValueBoundary : RangeBoundary<T>
        {
            private readonly object boundary;
            private readonly T value;

            public ValueBoundary(object boundary, T value)
            {
                this.boundary = boundary;
                this.value = value;
            }

            public override bool IsScalar => false;

            public override object Start => boundary;

            public override object Middle => boundary;

            public override object End => boundary;

            public override T Value => value;

            public override bool IsInRange(object value)
            {
                return boundary != null && boundary.Equals(value);
            }
        }

        /// <summary>
        /// A numeric range whose ends can each be open or closed; Middle is the plain average of
        /// the two ends, boxed as a double.
        /// </summary>
        private class IntervalBoundary : RangeBoundary<T>
        {
            private readonly double start;
            private readonly double end;
            private readonly bool startIncluded;
            private readonly bool endIncluded;
            private readonly T value;

            public IntervalBoundary(double start, double end, bool startIncluded, bool endIncluded, T value)
            {
                this.start = start;
                this.end = end;
                this.startIncluded = startIncluded;
                this.endIncluded = endIncluded;
                this.value = value;
            }

            public override bool IsScalar => true;

            public override object Start => start;

            public override object Middle => (start + end) / 2;

            public override object End => end;

            public override T Value => value;

            /// <summary>
            /// Values that are not IConvertible never match; the others are converted to double and
            /// checked against both ends. With start 10 included and end 20 excluded, 10 and 15
            /// match but 20 does not.
            /// </summary>
            public override bool IsInRange(object value)
            {
                if (!(value is IConvertible))
                {
                    return false;
                }

                double b = Convert.ToDouble(value);
                if (!startIncluded ? start.CompareTo(b) < 0 : start.CompareTo(b) <= 0)
                {
                    if (!endIncluded)
                    {
                        return b.CompareTo(end) < 0;
                    }
                    else
                    {
                        return b.CompareTo(end) <= 0;
                    }
                }

                return false;
            }
        }
    }
}
