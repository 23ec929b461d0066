/*
 * Adds two extension helpers over data engine definitions: one tests whether a tablix member has
 * no child members, and the other finds where an expression sits in a content's field list.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TablixExtensions2
	{
		public static bool IsLeaf(this GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember member)
		{
			return member.Members == null || member.Members.Length == 0;
		}

		public static int IndexOfField(this GrapeCity.Enterprise.Data.DataEngine.Definitions.Content content, ExpressionInfo field)
		{
			// Returns -1 for null content or when no field matches. Matching uses object.Equals,
			// so a null field matches a null entry.
			return content == null ? -1 : Array.FindIndex(content.Fields, a => object.Equals(a, field));
		}
	}
}
