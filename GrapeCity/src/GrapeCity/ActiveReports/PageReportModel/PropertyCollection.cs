using System.Collections.ObjectModel;
using System;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a collection of <see cref="Property"/> objects.
	/// </summary>
	/// <seealso cref="System.Collections.ObjectModel.Collection{Property}" />
	[Serializable]
	public sealed  class PropertyCollection:Collection<Property>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyCollection" /> class.
		/// </summary>
		public PropertyCollection()
		{
		}
	}
}
