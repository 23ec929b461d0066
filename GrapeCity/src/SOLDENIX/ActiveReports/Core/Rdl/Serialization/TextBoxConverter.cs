/*
 * Converts text boxes in both directions between the page report model and the JSON design model.
 * Each direction copies grow, shrink, data element style, value, toggle image and user sort, then
 * hands the shared report item properties to ReportModelConverter.ConvertReportItem. Going to
 * JSON, absent or default parts become null; coming back, missing values are filled from defaults
 * or with empty expressions and strings.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class TextBoxConverter
	{
		/// <summary>
		/// Turns model to JSON; CanGrow, CanShrink and DataElementStyle are always set, while
		/// ToggleImage and UserSort may come out null.
		/// </summary>
		public static GrapeCity.ActiveReports.Rdl.Json.Design.TextBox Convert(GrapeCity.ActiveReports.PageReportModel.TextBox textBox)
		{
			GrapeCity.ActiveReports.Rdl.Json.Design.TextBox result = new GrapeCity.ActiveReports.Rdl.Json.Design.TextBox()
			{
				CanGrow = new bool?(textBox.CanGrow), CanShrink = new bool?(textBox.CanShrink), DataElementStyle = new DataElementStyle?(textBox.DataElementStyle), Value = textBox.Value, ToggleImage = ConvertToggleImage(textBox.ToggleImage),
				UserSort = ConvertUserSort(textBox.UserSort)
			};
			// Runs after the text box fields are set and fills in the common report item
			// properties on the same result.
			ReportModelConverter.ConvertReportItem(result, textBox);
			return result;
		}

		/// <summary>
		/// Turns JSON to model; an absent CanGrow or CanShrink becomes false, an absent style takes
		/// the default, and an absent value becomes ExpressionInfo.EmptyString.
		/// </summary>
		public static GrapeCity.ActiveReports.PageReportModel.TextBox Convert(GrapeCity.ActiveReports.Rdl.Json.Design.TextBox textBox)
		{
			GrapeCity.ActiveReports.PageReportModel.TextBox result = new GrapeCity.ActiveReports.PageReportModel.TextBox();
			bool? flag = textBox.CanGrow;
			result.CanGrow = flag.GetValueOrDefault();
			flag = textBox.CanShrink;
			result.CanShrink = flag.GetValueOrDefault();
			result.DataElementStyle = textBox.DataElementStyle ?? ChartDefaults.DataElementStyle;
			result.Value = textBox.Value ?? ExpressionInfo.EmptyString;
			result.ToggleImage = ConvertToggleImage(textBox.ToggleImage);
			result.UserSort = ConvertUserSort(textBox.UserSort);
			ReportModelConverter.ConvertReportItem(result, textBox);
			return result;
		}

		/// <summary>
		/// A null input still yields a ToggleImage with the default initial state, so this path
		/// never gives the model a null toggle image.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.ToggleImage ConvertToggleImage(GrapeCity.ActiveReports.Rdl.Json.Design.ToggleImage toggleImage)
		{
			if (toggleImage == null)
			{
				return new GrapeCity.ActiveReports.PageReportModel.ToggleImage()
				{
					InitialState = ChartDefaults.InitialToggleState
				};
			}
			return new GrapeCity.ActiveReports.PageReportModel.ToggleImage()
			{
				InitialState = toggleImage.InitialState ?? ChartDefaults.InitialToggleState
			};
		}

		private static GrapeCity.ActiveReports.Rdl.Json.Design.ToggleImage ConvertToggleImage(GrapeCity.ActiveReports.PageReportModel.ToggleImage toggleImage)
		{
			if (toggleImage == null)
			{
				return null;
			}
			// A default state is dropped as null; reading it back restores that same default
			// through the overload above.
			if (ChartDefaults.InitialToggleState.Equals(toggleImage.InitialState))
			{
				return null;
			}
			return new GrapeCity.ActiveReports.Rdl.Json.Design.ToggleImage()
			{
				InitialState = toggleImage.InitialState
			};
		}

		/// <summary>
		/// Null gives a UserSort with its constructor defaults; otherwise each null member becomes
		/// an empty expression or string.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.UserSort ConvertUserSort(GrapeCity.ActiveReports.Rdl.Json.Design.UserSort userSort)
		{
			if (userSort == null)
			{
				return new GrapeCity.ActiveReports.PageReportModel.UserSort();
			}
			return new GrapeCity.ActiveReports.PageReportModel.UserSort()
			{
				SortExpression = userSort.SortExpression ?? ExpressionInfo.EmptyString,
				SortExpressionScope = userSort.SortExpressionScope ?? string.Empty,
				SortTarget = userSort.SortTarget ?? string.Empty
			};
		}

		/// <summary>
		/// Copies members as they are, nulls included, with no default filtering.
		/// </summary>
		private static GrapeCity.ActiveReports.Rdl.Json.Design.UserSort ConvertUserSort(GrapeCity.ActiveReports.PageReportModel.UserSort userSort)
		{
			if (userSort == null)
			{
				return null;
			}
			return new GrapeCity.ActiveReports.Rdl.Json.Design.UserSort()
			{
				SortExpression = userSort.SortExpression,
				SortExpressionScope = userSort.SortExpressionScope,
				SortTarget = userSort.SortTarget
			};
		}
	}
}
