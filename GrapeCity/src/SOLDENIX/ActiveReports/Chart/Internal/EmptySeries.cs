/*
 * Supplies one stateless grid source with nothing in it, so code reading it gets a zero Count and
 * Offset and finds every row and column hidden.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Shared empty source: no columns, every index reads 0.0 and reports hidden.
    /// </summary>
    internal sealed class EmptySeries : IGridSource
    {
        /// <summary>
        /// One shared instance is enough because the class holds no state, and the private
        /// constructor prevents other copies.
        /// </summary>
        public static readonly IGridSource Instance = new EmptySeries();

        private EmptySeries()
        {
        }

        public int Count
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Any index, including a negative one or one past Count, returns 0.0 without a range
        /// check.
        /// </summary>
        public double this[int index]
        {
            get
            {
                return 0.0;
            }
        }

        public bool IsRowHidden(int index)
        {
            return true;
        }

        public bool IsColumnHidden(int index)
        {
            return true;
        }

        public int Offset
        {
            get
            {
                return 0;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
    }
}
