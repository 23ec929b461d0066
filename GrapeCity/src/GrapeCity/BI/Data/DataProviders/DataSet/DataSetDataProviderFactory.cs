/*
 * Exposes one shared DbProviderFactory whose CreateConnection gives out a new
 * TextDataSetConnection on every call, so each caller gets its own connection.
 */
using GrapeCity.ActiveReports.Core.DataProviders.Internal;
using System.Data;
using System.Data.Common;

namespace GrapeCity.BI.Data.DataProviders.DataSet
{
	/// <summary>
	/// 要求に応じてIDbConnectionやIDbCommandなどのデータプロバイダの実装クラス名を返す機能を持ったクラスです。
	/// </summary>
	public sealed class DataSetDataProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// DataSetDataProviderFactoryクラスの唯一のインスタンスを取得します。
		/// </summary>
		public static DataSetDataProviderFactory Instance { get; } = new DataSetDataProviderFactory();

		/// <summary>
		/// The private constructor keeps Instance the only instance.
		/// </summary>
		private DataSetDataProviderFactory()
		{
		}

		/// <summary>
		/// 新規のTextDataSetConnectionクラスのインスタンスを作成して、接続を表す新規の DbConnection を返します。
		/// </summary>
		public override DbConnection CreateConnection()
		{
			return new TextDataSetConnection();
		}
	}
}
