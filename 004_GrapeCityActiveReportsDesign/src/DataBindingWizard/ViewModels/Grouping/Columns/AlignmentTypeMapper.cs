/*
 * Converts between AlignmentType values and their localized display names for the table column
 * settings. A forward dictionary holds the four names, and a reverse dictionary is built from it.
 * A lookup that misses in either direction falls back to Left instead of failing.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns
{
    internal static class AlignmentTypeMapper
    {
        private static readonly Dictionary<AlignmentType, string> AlignmentTypeMap
            = new Dictionary<AlignmentType, string>
            {
                {AlignmentType.Left, DataBindingWizardResources.TableColumnsAlignmentLeft},
                {AlignmentType.Center, DataBindingWizardResources.TableColumnsAlignmentCenter},
                {AlignmentType.Right, DataBindingWizardResources.TableColumnsAlignmentRight},
                {AlignmentType.Justify, DataBindingWizardResources.TableColumnsAlignmentJustify}
            };

        /// <summary>
        /// Built by inverting the forward map. ToDictionary throws when the class is first used if
        /// two resource strings are equal, so the names must be distinct.
        /// </summary>
        private static readonly Dictionary<string, AlignmentType> StringFormatTypeMap =
            AlignmentTypeMap.ToDictionary(kv => kv.Value, kv => kv.Key);

        public static string GetAlignmentName(AlignmentType alignmentType)
        {
            if (!AlignmentTypeMap.TryGetValue(alignmentType, out var mapValue))
            {
                // An enum value outside the four mapped ones is shown as Left.
                return DataBindingWizardResources.TableColumnsAlignmentLeft;
            }

            return mapValue;
        }

        public static AlignmentType GetAlignmentType(string alignmentType)
        {
            // An unknown name maps to Left. A null name throws ArgumentNullException from the
            // dictionary.
            if (!StringFormatTypeMap.TryGetValue(alignmentType, out var mapValue))
            {
                return AlignmentType.Left;
            }

            return mapValue;
        }

        /// <summary>
        /// Returns a new array of the four names on each call.
        /// </summary>
        public static string[] GetAlignmentNames()
        {
            return AlignmentTypeMap.Values.ToArray();
        }
    }
}
