/*
 * Defines the data exception raised by the DataSet provider and tags each instance with one of
 * three error kinds. The internal static properties build a new exception on every read, pairing a
 * kind with a localized resource message, and the command code throws what they return. The kind
 * is kept as its enum name in the Data dictionary under Kind, and ErrorCode parses it back.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GrapeCity.BI.Data.DataProviders.DataSet
{
	/// <summary>DataSetProviderException</summary>
	[Serializable]
	public sealed class DataSetProviderException : DataException
	{
		/// <summary>
		/// ErrorCodes
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// DataSetの取得に失敗しました
			/// </summary>
			DataSetProviderNoDataNoLocateDataSource = 0,

			/// <summary>
			/// DataSetの取得に失敗しました
			/// </summary>
			DataSetProviderNoData = 1,

			/// <summary>
			/// DataSetのメインテーブル名称が取得できません
			/// </summary>
			DataSetProviderNotSpecifiedMainTable = 2
		}

		/// <summary>
		/// DataSetProviderExceptionクラスの新しいインスタンスを初期化します
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataSetProviderException()
		{
		}

		private DataSetProviderException(ErrorCodes errorCode, string message) : base(message)
		{
			Data["Kind"] = errorCode.ToString();
		}

		private DataSetProviderException(ErrorCodes errorCode, string message, Exception exception ) : base(message, exception)
		{
			Data["Kind"] = errorCode.ToString();
		}

		/// <summary>
		/// Deserialization goes through the base constructor, which also restores the Data entries,
		/// Kind included.
		/// </summary>
		private DataSetProviderException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// エラーコードの取得
		/// </summary>
		public ErrorCodes ErrorCode
		{
			// Parses the stored name back: "DataSetProviderNoData" becomes
			// ErrorCodes.DataSetProviderNoData (1). It relies on Kind having been set by one of
			// the private constructors.
			get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["Kind"].ToString()); }
		}

		/// <summary>No Data (No LocateDataSource)</summary>
		internal static Exception NoLocateDataSourceError
		{
			// Raised by the command when it has no bound DataSet and no LocateDataSource callback.
			// Each read builds a fresh instance, so every throw site raises its own object.
			get { return new DataSetProviderException(ErrorCodes.DataSetProviderNoDataNoLocateDataSource, GrapeCity.ActiveReports.Core.DataProviders.Resources.LocalizedText09); }
		}

		/// <summary>No Data</summary>
		internal static Exception NoDataError
		{
			// Raised by the command when the located object is not a DataTable, not a DataView,
			// and not a DataSet holding exactly one table.
			get { return new DataSetProviderException(ErrorCodes.DataSetProviderNoData, GrapeCity.ActiveReports.Core.DataProviders.Resources.LocalizedText03); }
		}

		/// <summary>Main Table is not specified</summary>
		internal static Exception MainTableNotSpecifiedError
		{
			// Raised by the command when a bound DataSet has more than one table and no table name
			// was given.
			get { return new DataSetProviderException(ErrorCodes.DataSetProviderNotSpecifiedMainTable, GrapeCity.ActiveReports.Core.DataProviders.Resources.LocalizedText04); }
		}
	}
}
