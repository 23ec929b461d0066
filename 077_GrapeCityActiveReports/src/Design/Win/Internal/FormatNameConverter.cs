/*
 * Converts in both directions between FormatType values and their localized captions from
 * DataBindingWizardResources. The forward dictionary lists General, Currency, Number, Percent and
 * Date, and the reverse dictionary is derived from it. An unmapped input falls back to General in
 * either direction.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using DataBindingWizardResources = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class FormatNameConverter
	{
		#region Methods

		public static string GetFormatName( FormatType formatType )
		{
			if ( !FormatTypeMap.TryGetValue( formatType, out var text ) )
			{
				// An enum value absent from the map gets the General caption, so callers always
				// receive display text.
				return DataBindingWizardResources.TableColumnsGeneralFormat;
			}

			return text;
		}

		public static FormatType GetFormatType(string name )
		{
			// Only an exact, case-sensitive caption match is accepted; any other text, such as a
			// trimmed or retranslated string, yields General.
			if ( !StringFormatTypeMap.TryGetValue( name, out var formatType ) )
			{
				return FormatType.General;
			}

			return formatType;
		}

		public static string[] GetFormatNames()
		{
			// The returned captions are exactly the names GetFormatType maps back, so a selection
			// taken from this array round-trips.
			return FormatTypeMap.Values.ToArray();
		}

		#endregion

		#region Fields

		private static readonly Dictionary<FormatType, string> FormatTypeMap = new Dictionary<FormatType, string>
		{
			{ FormatType.General, DataBindingWizardResources.TableColumnsGeneralFormat },
			{ FormatType.Currency, DataBindingWizardResources.TableColumnsCurrencyFormat },
			{ FormatType.Number, DataBindingWizardResources.TableColumnsNumberFormat },
			{ FormatType.Percent, DataBindingWizardResources.TableColumnsPercentFormat },
			{ FormatType.Date, DataBindingWizardResources.TableColumnsDateFormat }
		};

		/// <summary>
		/// Must stay below FormatTypeMap because static fields initialize in text order. Duplicate
		/// captions would make ToDictionary throw.
		/// </summary>
		private static readonly Dictionary<string, FormatType> StringFormatTypeMap = FormatTypeMap.ToDictionary( pair => pair.Value, pair => pair.Key );

		#endregion
	}
}
