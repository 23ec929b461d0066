/*
 * Enumerates kinds of change from None through Relayout, Repaint and Action; None is 0 and so the
 * default value.
 */
namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	public enum ChangeType
	{
		None,
		Relayout,
		Repaint,
		Action
	}
}
