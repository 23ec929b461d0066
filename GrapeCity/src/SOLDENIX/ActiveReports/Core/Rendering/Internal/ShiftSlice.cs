/*
 * Immutable pair of a shift amount and a slice flag. The parameterless constructor gives zero and
 * false.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ShiftSlice
    {
        private int shift;

        private bool slice;

        public ShiftSlice()
        {
            shift = 0;
            slice = false;
        }

        public ShiftSlice(int shift, bool slice)
        {
            this.shift = shift;
            this.slice = slice;
        }

        public int Shift => shift;

        public bool Slice => slice;
    }
}
