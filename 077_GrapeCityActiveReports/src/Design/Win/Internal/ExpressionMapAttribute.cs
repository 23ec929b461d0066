/*
 * Carries a name-to-ExpressionInfo map that MappedExpressionConverter reads for display names,
 * parsing and standard values; a null map is rejected on construction.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ExpressionMapAttribute : Attribute
	{
		public ExpressionMapAttribute(IDictionary<string, ExpressionInfo> map)
		{
			if (map == null)
			{
				throw new ArgumentNullException(nameof(map));
			}
			Map = map;
		}

		public IDictionary<string, ExpressionInfo> Map { get; private set; }
	}
}
