using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders.DataSet
{
	/// <summary>
	/// Provides factory methods to create an instances of DataSetConnection class for a DataSet file.
	/// </summary>
	public sealed class DataSetDataProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// The constructor is private, so Instance is the only instance.
		/// </summary>
		private DataSetDataProviderFactory()
		{
		}

		/// <summary>
		/// Creates an instance of the DataSetConnection class.
		/// </summary>
		public override DbConnection CreateConnection()
		{
			// Each call creates a new connection with no dataset and no connection string set.
			return new ActiveReports.Core.DataProviders.Adapters.DataSetConnection();
		}

		/// <summary>
		/// Gets an instance of the DataSetDataProviderFactory.
		/// </summary>
		public static DataSetDataProviderFactory Instance { get; } = new DataSetDataProviderFactory();
	}
}
