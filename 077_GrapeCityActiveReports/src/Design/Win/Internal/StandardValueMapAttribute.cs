/*
 * Carries the name-to-value map that MappedEnumConverter reads to display and parse enum values.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class StandardValueMapAttribute : Attribute
	{
		public StandardValueMapAttribute(IDictionary<string, object> map)
		{
			Map = map;
		}

		public IDictionary<string, object> Map { get; private set; }
	}
}
