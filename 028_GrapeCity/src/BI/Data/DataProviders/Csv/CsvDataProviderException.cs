using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.DataProviders;
using System.Data;

namespace GrapeCity.BI.Data.DataProviders.Csv
{
	///<summary>Exceptions thrown by CSV provider.</summary>
	[Serializable]
	public sealed class CsvDataProviderException : DataException
	{
		///<summary>The list of possible error codes that can be returned by an CsvDataProviderException instance.</summary>
		public enum ErrorCodes
		{
			///<summary>The given resource could not be found.</summary>
			DataNotFound,
			///<summary>Could not access the data source.</summary>
			DataAccessError,
			///<summary>The data property has not been set.</summary>
			NoDataHasBeenSet,
			///<summary>An error occurred due to wrong data source type.</summary>
			WrongDataSourceType,
		}

		///<summary>Gets the error code associated with an exception.</summary>
		///<returns>The error code associated with an exception.</returns>
		public ErrorCodes ErrorCode
		{
			// The code is kept as text in Data, so it survives serialization; the parameterless
			// constructor sets no code, so reading it there fails.
			get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes),Data["ErrorCode"].ToString()); }
		}


		/// <summary>Creates new instance of <see cref="CsvDataProviderException"/> .</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CsvDataProviderException()
		{
		}

		private CsvDataProviderException(ErrorCodes errorCode, string message)
			: base(message)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}

		private CsvDataProviderException(ErrorCodes errorCode, string message, Exception innerException)
			: base(message, innerException)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}

		/// <summary>
		/// The extra entry also goes into Data, such as the resource name or the rejected type
		/// name.
		/// </summary>
		private CsvDataProviderException(ErrorCodes errorCode, string message, string additionalFieldName, object additionalFieldValue) : this(errorCode, message)
		{
			Data[additionalFieldName] = additionalFieldValue;
		}

		internal static Exception DataNotFound(string resourceName)
		{
			return new CsvDataProviderException(ErrorCodes.DataNotFound, Resources.CsvDataNotFoundExceptionMessage, "Resource", resourceName);
		}

		internal static Exception DataAccessError(Exception ex)
		{
			// Reuses the not-found message, with the original failure kept as the inner exception.
			return new CsvDataProviderException(ErrorCodes.DataAccessError, Resources.CsvDataNotFoundExceptionMessage, ex);
		}


		internal static Exception NoDataHasBeenSet
		{
			get { return new CsvDataProviderException(ErrorCodes.NoDataHasBeenSet, Resources.NoDataHasBeenSet); }
		}

		internal static Exception WrongDataSourceType(string name)
		{
			return new CsvDataProviderException(ErrorCodes.WrongDataSourceType,
			  string.Format(Resources.WrongDataSourceType,
			  name),
			  "TypeName", name);
		}
	}
}
