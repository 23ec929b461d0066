/*
 * Maps wizard value settings to TablixValue and uses the source field name as the cell expression.
 * A null setting gives a default value, and the sequence overload converts lazily.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TablixValueConverter
	{
		internal static TablixValue Convert(TablixValueSettings type)
		{
			if (type == null)
			{
				return new TablixValue();
			}
			return new TablixValue
			{
				AggregateType = type.AggregateType,
				DisplayType = type.DisplayType,
				ExpressionValue = type.SourceFieldName,
				FormatType = type.FormatType
			};
		}

		internal static IEnumerable<TablixValue> Convert(IEnumerable<TablixValueSettings> types)
		{
			foreach (var type in types)
			{
				yield return Convert(type);
			}
		}
	}
}
