/*
 * Turns optional bar settings into BarSettings with fractional sizes; a null source gets fixed
 * defaults, otherwise each field passes through ToFraction and unset ones stay null.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using Definition;

	internal static class BarSettingsConverter
	{
		public static BarSettings Convert(BarSettings2 source)
		{
			BarSettings result = new BarSettings()
			{
				Width = 0.55,
				Overlap = 0,
				TopWidth = 0.55,
				BottomWidth = 0.55,
				NeckHeight = 1
			};

			if (source != null)
			{
				return new BarSettings()
				{
					BottomWidth = ToFraction(source.BottomWidth),
					NeckHeight = ToFraction(source.NeckHeight),
					Overlap = ToFraction(source.Overlap),
					TopWidth = ToFraction(source.TopWidth),
					Width = ToFraction(source.Width)
				};
			}

			return result;
		}

		/// <summary>
		/// Values above 1 are read as percentages: 55 becomes 0.55, while 1, 0.4 and null pass
		/// through unchanged.
		/// </summary>
		static double? ToFraction(double? value)
		{
			if (value.HasValue)
			{
				if (value.Value > 1)
				{
					return value/100d;
				}
			}
			return value;
		}
	}
}
