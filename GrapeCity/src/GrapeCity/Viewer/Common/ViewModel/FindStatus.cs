/*
 * Find outcomes; None is 0 and so the default, and NotFound is the last member, 3.
 */
namespace GrapeCity.Viewer.Common.ViewModel
{
	public enum FindStatus
	{
		None,
		EndOfPages,
		BeginningOfPages,
		NotFound
	}
}
