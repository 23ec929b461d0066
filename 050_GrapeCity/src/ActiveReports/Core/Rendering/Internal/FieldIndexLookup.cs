/*
 * Maps each field expression in a content's Fields array to its position, building the map on the
 * first lookup; GetFieldIndex returns that position, or -1 for an absent expression.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents a mapping for RDL report data fields.
	/// </summary>
	internal class FieldIndexLookup
	{
		private readonly Lazy<IDictionary<ExpressionInfo, int>> _fieldToIndex;

		public FieldIndexLookup(Content content)
		{
			// Fields is read at the first GetFieldIndex call, not when the constructor runs.
			_fieldToIndex = new Lazy<IDictionary<ExpressionInfo, int>>(() =>
			{
				var fieldToIndex = new Dictionary<ExpressionInfo, int>(content.Fields.Length);
				for (int i = 0; i < content.Fields.Length; i++)
				{
					var field = content.Fields[i];
					// Duplicate expressions keep the last index: fields [a, b, a] map a to 2.
					fieldToIndex[field] = i;
				}
				return fieldToIndex;
			});
		}

		public int GetFieldIndex(ExpressionInfo expression)
		{
			if (!_fieldToIndex.Value.TryGetValue(expression, out var index))
				return -1;
			return index;
		}
	}
}
