/*
 * The sign and flag of dyaLine select the mode: SetMulti stores lines times 240 (1.5 gives 360),
 * SetExactly stores the value negated, and SetAtLeast stores the value itself.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class LineSpacing2
	{
		public int dyaLine;

		public bool fMultLinespace;

		public void SetMulti(float lines)
		{
			dyaLine = (int)(lines * 240f);
			fMultLinespace = true;
		}

		public void SetExactly(int value)
		{
			dyaLine = -value;
			fMultLinespace = false;
		}

		public void SetAtLeast(int value)
		{
			dyaLine = value;
			fMultLinespace = false;
		}
	}
}
