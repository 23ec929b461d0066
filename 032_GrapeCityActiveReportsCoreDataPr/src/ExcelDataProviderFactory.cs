using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	/// <summary>
	/// 	Provides a factory of <see cref="ExcelConnection"/> and related
	/// 	classes.
	/// </summary>
	public sealed class ExcelDataProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// One shared instance; ExcelConnection returns it as its DbProviderFactory.
		/// </summary>
		public static ExcelDataProviderFactory Instance { get; } = new ExcelDataProviderFactory();

		/// <inheritdoc />
		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new ExcelConnectionStringBuilder();
		}

		/// <inheritdoc />
		public override DbConnection CreateConnection()
		{
			return new ExcelConnection();
		}

		/// <inheritdoc />
		public override DbCommand CreateCommand()
		{
			return new ExcelCommand();
		}
	}
}
