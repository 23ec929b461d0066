using System.Data.Common;
using GrapeCity.ActiveReports.Core.DataProviders.Internal;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
	/// <summary>
	/// Implementation of the <see cref="System.Data.Common.DbProviderFactory"/> class, using which you can fill DataSet based on XML context.
	/// </summary>
	public sealed class XmlDataProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// Gets the singleton instance of the <see cref="DbProviderFactory"/> class.
		/// </summary>
        public static XmlDataProviderFactory Instance { get; } = new XmlDataProviderFactory();

		/// <summary>
		/// Returns a strongly typed <see cref="DbConnection"/> instance.
		/// </summary>
		/// <returns>A new instance of <see cref="DbConnection"/>.</returns>
		public override DbConnection CreateConnection()
		{
			// Each call gives a new connection; no connection is shared through the factory.
			return new XmlConnection( );
		}
	}
}
