/*
 * Converts between FormatType values and their localized display names for the column and value
 * settings. A forward dictionary holds five names, and a reverse dictionary is derived from it. A
 * lookup that misses in either direction falls back to General. TablixValueViewModel relies on
 * this round trip to store a user's pick as an enum.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns
{
    internal static class FormatTypeMapper
    {
        private static readonly Dictionary<FormatType, string> FormatTypeMap 
            = new Dictionary<FormatType, string>
            {
                {FormatType.General, DataBindingWizardResources.TableColumnsGeneralFormat},
                {FormatType.Currency, DataBindingWizardResources.TableColumnsCurrencyFormat},
                {FormatType.Number, DataBindingWizardResources.TableColumnsNumberFormat},
                {FormatType.Percent, DataBindingWizardResources.TableColumnsPercentFormat},
                {FormatType.Date, DataBindingWizardResources.TableColumnsDateFormat},
            };

        /// <summary>
        /// The inverse of FormatTypeMap. ToDictionary throws when the class is first used if two
        /// format resource strings are equal.
        /// </summary>
        private static readonly Dictionary<string, FormatType> StringFormatTypeMap =
            FormatTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetFormatName(FormatType formatType)
        {
            if (!FormatTypeMap.TryGetValue(formatType, out var mapValue))
            {
                // An unmapped enum value is shown as General.
                return DataBindingWizardResources.TableColumnsGeneralFormat;
            }

            return mapValue;
        }

        public static FormatType GetFormatType(string formatType)
        {
            if (!StringFormatTypeMap.TryGetValue(formatType, out var mapValue))
            {
                // An unknown name becomes General. A null name throws ArgumentNullException from
                // the dictionary.
                return FormatType.General;
            }

            return mapValue;
        }

        public static string[] GetFormatNames()
        {
            // Returns a fresh array of all five names on every call.
            return FormatTypeMap.Values.ToArray();
        }
    }
}
