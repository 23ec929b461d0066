/*
 * Translates between aggregate enum values and their localized display strings in both directions.
 * A reverse table is built from the forward one, and any enum value or name not in the tables
 * falls back to Sum. TablixValueGroup uses it to show aggregate choices as text while storing them
 * as enums.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class AggregateTypeNames
	{
		private static readonly Dictionary<AggregateType, string> AggregateTypeMap = new Dictionary<AggregateType, string>()
		{
			{ AggregateType.Sum, DataBindingWizardResources.AggregateTypeSum },
			{ AggregateType.Count, DataBindingWizardResources.AggregateTypeCount },
			{ AggregateType.Average, DataBindingWizardResources.AggregateTypeAverage },
			{ AggregateType.Min, DataBindingWizardResources.AggregateTypeMin },
			{ AggregateType.Max, DataBindingWizardResources.AggregateTypeMax },
		};

		/// <summary>
		/// Built by inverting the forward table, so ToDictionary throws during type initialization
		/// if two aggregate resource strings are equal.
		/// </summary>
		private static readonly Dictionary<string, AggregateType> StringFormatTypeMap =
			AggregateTypeMap.ToDictionary(x => x.Value, x => x.Key);

		public static string GetAggregateName(AggregateType type)
		{
			// In case next version have new aggregate types
			if (AggregateTypeMap.TryGetValue(type, out var actualName))
			{
				return actualName;
			}

			return DataBindingWizardResources.AggregateTypeSum;
		}

		public static AggregateType GetAggregateType(string name)
		{
			// A null name makes TryGetValue throw rather than fall back to Sum.
			if (!StringFormatTypeMap.TryGetValue(name, out var type))
			{
				return AggregateType.Sum;
			}

			return type;
		}

		public static string[] GetAggregateNames()
		{
			return AggregateTypeMap.Values.ToArray();
		}
	}
}
