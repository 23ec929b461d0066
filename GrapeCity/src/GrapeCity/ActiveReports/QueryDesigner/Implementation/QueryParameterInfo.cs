/*
 * Pairs a query parameter's name with its .NET type; both stay settable after construction.
 */
using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
	public sealed class QueryParameterInfo
	{
		public QueryParameterInfo(string name, Type type)
		{
			Name = name;
			Type = type;
		}

		public string Name { get; set; }

		public Type Type { get; set; }
	}
}
