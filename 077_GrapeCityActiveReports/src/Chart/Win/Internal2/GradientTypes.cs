// Written from its callers (FlatButton, FlatComboBox, UpDownButtonsHook, SpinButtonsWindow): the start and
// end colours of a vertical gradient fill; one colour gives a solid fill.
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	internal static class GradientTypes
	{
		internal struct GradientColors2
		{
			public readonly Color Start;

			public readonly Color End;

			public GradientColors2(Color start, Color end)
			{
				Start = start;
				End = end;
			}

			public GradientColors2(Color color)
				: this(color, color)
			{
			}
		}
	}
}
