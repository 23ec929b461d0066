using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.BI.Data.DataProviders
{
	/// <summary>
	/// Provides information about a query that is about to be executed passing it to the data locating callback of the connection.
	/// </summary>
	public sealed class LocateDataSourceArgs
	{
		/// <summary>
		/// Gets the name of the data source.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Gets the parameters of the command.
		/// </summary>
		public IReadOnlyList<DbParameter> Parameters { get; }

		internal LocateDataSourceArgs(string name, DbParameterCollection parameters)
		{
			Name = name;
			IReadOnlyList<DbParameter> parametersList = parameters?.OfType<DbParameter>().ToList().AsReadOnly();
			Parameters = parametersList ?? System.Array.Empty<DbParameter>();
		}

		/// <summary>
		/// Sets a data instances to pass to the provider.
		/// </summary>
		/// <param name="data">Object that represents some data. Valid types of object are: 
		/// 	XmlReader, 
		/// 	XmlDocument, 
		/// 	IXPathNavigable, 
		/// 	String, 
		/// 	Stream.
		/// </param>
		public void SetData(object data)
		{
			Data = data;
			HasTheDataBeenSet = true;
		}

		internal object Data { get; private set; }

		internal bool HasTheDataBeenSet;
	}
}
