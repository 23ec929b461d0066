/*
 * Stores one float margin for each of the four sides in a mutable struct whose properties read and
 * write backing fields with no checks. As a value type it is copied on assignment, so changing a
 * copy leaves the original unchanged.
 */
namespace GrapeCity.ActiveReports.Chart.Attributes
{
    /// <exclude/>
    internal struct Margins
    {
        /// <summary>
        /// A default instance has all four sides at 0, since struct fields start zeroed.
        /// </summary>
        private float left;
        private float right;
        private float top;
        private float bottom;
        /// <exclude/>
        public float Left
        {
            get
            {
                return this.left;
            }
            set
            {
                this.left = value;
            }
        }
        /// <exclude/>
        public float Right
        {
            get
            {
                return this.right;
            }
            set
            {
                this.right = value;
            }
        }
        /// <exclude/>
        public float Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
            }
        }
        /// <exclude/>
        public float Bottom
        {
            get
            {
                return this.bottom;
            }
            set
            {
                this.bottom = value;
            }
        }
    }
}
