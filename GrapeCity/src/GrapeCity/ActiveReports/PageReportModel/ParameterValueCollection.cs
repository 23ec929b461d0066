using System.Collections.ObjectModel;
using System;


namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines the collection of <see cref="ParameterValue"/> definitions.
	/// </summary>
	/// <seealso cref="System.Collections.ObjectModel.Collection{ParameterValue}" />
	[Serializable]
	public sealed  class ParameterValueCollection:Collection<ParameterValue>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterValueCollection" /> class.
		/// </summary>
		public ParameterValueCollection()
		{
		}
	}
}
