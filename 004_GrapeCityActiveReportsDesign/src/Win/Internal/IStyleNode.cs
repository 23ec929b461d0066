/*
 * Contract for a node in a named style hierarchy with a parent and children, each holding a Style
 * value. A node can produce its evaluated style set and can apply, reset or save styles under a
 * root component.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using EvaluatedStyle = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;
	interface IStyleNode
	{
		string Name { get; }
		Style Value { get; }
		IStyleNode Parent { get; }
		IList<IStyleNode> Children { get; }
		string GetFullName();
		EvaluatedStyle GetEvaluatedValue();
		void ApplyStyle(System.ComponentModel.IComponent rootComponent);
		void ResetStyle(System.ComponentModel.IComponent rootComponent);
		void SaveOriginalStyles(System.ComponentModel.IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles);
	}
}
