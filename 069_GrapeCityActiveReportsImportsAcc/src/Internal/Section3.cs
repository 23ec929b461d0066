/*
 * Section3 is a value type holding a report section ordinal: 0 to 4 are fixed sections, and group
 * headers and footers alternate from 5 upward. Equality and hashing use the ordinal alone, and the
 * navigation properties build new ordinals by arithmetic on it.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct Section3
    {
        private int order;
        internal Section3(int order)
        {
            this.order = order;
        }

        internal int Value { get { return order; } }

        public static readonly Section3 Detail = new Section3(0);

        public static readonly Section3 ReportHeader = new Section3(1);

        public static readonly Section3 ReportFooter = new Section3(2);

        public static readonly Section3 PageHeader = new Section3(3);

        public static readonly Section3 PageFooter = new Section3(4);

        public static readonly Section3 GroupHeader1 = new Section3(5);

        public int GroupLevel
        {
            get
            {
                // Each group level takes two slots from 5, so 5 and 6 give level 0 and 7 and 8
                // give level 1, while sections 0 to 4 give -1.
                if (this.order > 4) return (this.order - 5) / 2;
                return -1;
            }
        }

        public static bool operator ==(Section3 section1, Section3 section2)
        {
            return (section1.Value == section2.Value);
        }

        public static bool operator !=(Section3 section1, Section3 section2)
        {
            return (section1.Value != section2.Value);
        }

        public override int GetHashCode()
        {
            return order;
        }

        public override bool Equals(object obj)
        {
            if (obj is Section3)
                return (this == (Section3)obj);
            else
                return false;
        }

        public bool Equals(Section3 other)
        {
            return (this == other);
        }

        public bool IsGroupHeader
        {
            get
            {
                // True for odd ordinals from 5 (5, 7, ...), because the C# remainder of a negative
                // number is 0 or -1, so sections 0 to 4 never match.
                return ((this.order - 4) % 2) == 1;
            }
        }

        public Section3 NextGroupHeaderFooter
        {
            get
            {
                // Skips two ordinals, for example from 5 (level-0 header) to 7 (level-1 header).
                return new Section3(this.order + 2);
            }
        }

        public Section3 NextSection
        {
            get
            {
                return new Section3(this.order + 1);
            }
        }
	}
}
