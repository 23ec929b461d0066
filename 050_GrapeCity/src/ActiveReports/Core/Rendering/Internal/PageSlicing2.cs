/*
 * Holds an immutable shift amount and slice flag, which are zero and false when built without
 * arguments.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class PageSlicing2
	{
		private int shift;
		private bool slice;

		public PageSlicing2()
		{
			shift = 0;
			slice = false;
		}

		public PageSlicing2(int Shift, bool Slice)
		{
			shift = Shift;
			slice = Slice;
		}

		public int Shift => shift;

		public bool Slice => slice;
	}
}
