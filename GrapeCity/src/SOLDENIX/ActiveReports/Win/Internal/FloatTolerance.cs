/*
 * A single shared float constant, 1E-05, with no other members.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class FloatTolerance
	{
		public const float FLOATERROR = 1E-05f;
	}
}
