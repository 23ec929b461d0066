/*
 * Four float edge offsets, left, top, right and bottom, kept in a value type with plain get/set
 * properties.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Being a struct, a default Margins2 has all edges at zero, and each assignment copies all
    /// four values, so changing a copy leaves the original unchanged.
    /// </summary>
    internal struct Margins2
    {
        private float left;
        private float top;
        private float right;
        private float bottom;

        public float Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
            }
        }

        public float Top
        {
            get
            {
                return top;
            }
            set
            {
                top = value;
            }
        }

        public float Right
        {
            get
            {
                return right;
            }
            set
            {
                right = value;
            }
        }

        public float Bottom
        {
            get
            {
                return bottom;
            }
            set
            {
                bottom = value;
            }
        }
    }
}
