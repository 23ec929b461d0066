/*
 * Content range with settable start and end positions, horizontal and vertical offsets and a
 * vertical shift; marked obsolete.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface ICompositeLayoutRange : IContentRange
	{
		int StartPosition { get; set; }

		int EndPosition { get; set; }

		float HorizontalOffset { get; set; }

		float VerticalOffset { get; set; }

		float VerticalShift { get; set; }
	}
}
