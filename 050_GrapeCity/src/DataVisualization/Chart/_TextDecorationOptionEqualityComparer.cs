/*
 * Tests two text-decoration options for equality: the same reference, or both non-null with
 * identical overline, line-through and underline values compared by !=.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextDecorationOptionEqualityComparer : IEqualityComparer<ITextDecorationOption>
    {
        public static readonly _TextDecorationOptionEqualityComparer _textDecorationOptionEqualityComparer = new _TextDecorationOptionEqualityComparer();

        public bool _equalsWith(ITextDecorationOption a, ITextDecorationOption b)
        {
            if (ReferenceEquals(a, b)) return true;
            // Reached only when the references differ, so a null here means exactly one side is
            // null.
            if (a == null) return false;
            if (b == null) return false;
            if (a.overline != b.overline) return false;
            if (a.lineThrough != b.lineThrough) return false;
            if (a.underline != b.underline) return false;
            return true;
        }
    }
}
