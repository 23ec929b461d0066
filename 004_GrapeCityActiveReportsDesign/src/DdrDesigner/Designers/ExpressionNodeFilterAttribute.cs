/*
 * Attribute that takes a comma-separated list of expression node names and stores them as a
 * trimmed array.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ErrorChecking;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Expressions.Parsing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class ExpressionNodeFilterAttribute : Attribute
	{
		public readonly string[] Nodes;

		public ExpressionNodeFilterAttribute(string nodeNames)
		{
			// For example, "A, B" yields ["A", "B"]. Empty entries stay as empty strings, and a
			// null argument throws.
			Nodes = nodeNames.Split(',').Select(x => x.Trim()).ToArray();
		}
	}
}
