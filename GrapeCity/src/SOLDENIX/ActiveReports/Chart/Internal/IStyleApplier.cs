/*
 * Overloads apply a style to a Backdrop, Line or TextStyle; each takes an overwrite flag and
 * returns an object of the same type, and Reset stands apart.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using GrapeCity.ActiveReports.Chart.Graphics;

	internal interface IStyleApplier
	{
		Backdrop ApplyStyle(Backdrop backdrop, bool overwrite);
		Line ApplyStyle(Line line, bool overwrite);
		TextStyle ApplyStyle(TextStyle textStyle, bool overwrite);
		void Reset();
	}
}
