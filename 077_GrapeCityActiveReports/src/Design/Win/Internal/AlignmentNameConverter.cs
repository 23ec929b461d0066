/*
 * Converts in both directions between AlignmentType values and their localized captions from
 * DataBindingWizardResources. A forward dictionary maps each alignment to its caption, and a
 * reverse dictionary is built from it for lookups by name. An unmapped input falls back to Left in
 * either direction.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using DataBindingWizardResources = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class AlignmentNameConverter
	{
		#region Methods

		public static string GetAlignmentName( AlignmentType alignmentType )
		{
			if ( !AlignmentTypeMap.TryGetValue( alignmentType, out var text ) )
			{
				// An enum value missing from the map, such as a cast integer, gets the Left
				// caption instead of null.
				return DataBindingWizardResources.TableColumnsAlignmentLeft;
			}

			return text;
		}

		public static AlignmentType GetAlignmentType(string name )
		{
			// The name must match a resource caption exactly, since the dictionary compares
			// strings ordinally by default; any other text yields Left.
			if ( !StringFormatTypeMap.TryGetValue( name, out var alignmentType ) )
			{
				return AlignmentType.Left;
			}

			return alignmentType;
		}

		public static string[] GetAlignmentNames()
		{
			// These captions are exactly the keys GetAlignmentType accepts, so a name picked from
			// this array round-trips to its AlignmentType.
			return AlignmentTypeMap.Values.ToArray();
		}

		#endregion

		#region Fields

		private static readonly Dictionary<AlignmentType, string> AlignmentTypeMap = new Dictionary<AlignmentType, string>
		{
			{ AlignmentType.Left, DataBindingWizardResources.TableColumnsAlignmentLeft },
			{ AlignmentType.Center, DataBindingWizardResources.TableColumnsAlignmentCenter },
			{ AlignmentType.Right, DataBindingWizardResources.TableColumnsAlignmentRight },
			{ AlignmentType.Justify, DataBindingWizardResources.TableColumnsAlignmentJustify }
		};

		/// <summary>
		/// Relies on AlignmentTypeMap being declared first, because static fields initialize in
		/// text order. ToDictionary throws if two captions share the same text.
		/// </summary>
		private static readonly Dictionary<string, AlignmentType> StringFormatTypeMap = AlignmentTypeMap.ToDictionary( pair => pair.Value, pair => pair.Key );

		#endregion
	}
}
