using System.Collections.ObjectModel;
using System;


namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Defines a collection of <see cref="Parameter"/> objects.
	/// </summary>
	/// <seealso cref="System.Collections.ObjectModel.Collection{Parameter}" />
	[Serializable]
	public sealed class ParameterCollection : Collection<Parameter>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterCollection" /> class.
		/// </summary>
		public ParameterCollection()
		{
		}
	}
}
