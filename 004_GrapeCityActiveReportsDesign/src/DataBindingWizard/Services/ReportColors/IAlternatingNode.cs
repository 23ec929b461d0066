/*
 * Declares a style tree node with alternating styles addressed by an integer index. It exposes its
 * setting name, a maximum index, its style expressions, the evaluated values per index and a
 * setter for each alternation.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
using StyleValue = GrapeCity.ActiveReports.Design.Win.Internal.StyleBinding;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface IAlternatingNode : IStyleNode
	{
		string SettingName { get; }

		int MaxIndex { get; }

		IList<StyleValue> GetStyleExpressions();

		StyleValues GetAlternatingValues(int index);

		void SetAlternation(int index, Style alternatingStyle);
	}
}
