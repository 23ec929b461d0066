/*
 * Declares a node in a tree of named styles, with a parent, children and a full name. Its
 * operations evaluate, apply or reset styles, or save the original styles, against a root
 * component.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using StyleValues = GrapeCity.ActiveReports.Design.Win.Internal.StyleValueSet;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportColors
{
	internal interface IStyleNode
	{
		string Name { get; }

		Style Value { get; }

		IStyleNode Parent { get; }

		IList<IStyleNode> Children { get; }

		string GetFullName();

		StyleValues GetEvaluatedValue();

		void ApplyStyle(IComponent rootComponent);

		void ResetStyle(IComponent rootComponent);

		/// <summary>
		/// Originals go into a dictionary keyed by report item that the caller passes in, so one
		/// dictionary can collect them from several nodes.
		/// </summary>
		void SaveOriginalStyles(IComponent rootComponent, Dictionary<ReportItem, Style> savedStyles);
	}
}
