using System;
using System.Data;

namespace GrapeCity.ActiveReports.Rendering.DataProcessing
{
	/// <summary>
	/// Provides informations about data binding exception.
	/// </summary>
	/// <remarks>
	/// Data binding is a process of reading a connection, reading a command, executing a command, reading data from a result.
	/// </remarks>
	public sealed class DataBindingException : DataException
	{
		/// <summary>
		/// Error codes.
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// Open connection failed.
			/// </summary>
			OpenConnectionFailed,

			/// <summary>
			/// Reading of a data failed.
			/// </summary>
			FieldDataReadingFailed,

			/// <summary>
			/// Failed to read data...
			/// </summary>
			DataReadingFailed,
		}

		/// <summary>
		/// The dataset name goes into the message and also into Data, where DataSet reads it back.
		/// </summary>
		internal static DataBindingException OpenConnectionFailed(string dataSetName, Exception innerException)
			=> new DataBindingException(ErrorCodes.OpenConnectionFailed, $"Failed to open connection for '{dataSetName}' dataset.", dataSetName, innerException);

		/// <summary>
		/// Example: field "Price" at index 3 of dataset "Orders" gives "Error reading field 'Price'
		/// at index '3' of 'Orders' dataset."
		/// </summary>
		internal static DataBindingException FieldReadingFailed(int fieldIdx, string fieldName, string dataSetName, Exception innerException)
		{
			return new DataBindingException(ErrorCodes.FieldDataReadingFailed, $"Error reading field '{fieldName}' at index '{fieldIdx}' of '{dataSetName}' dataset.", dataSetName, innerException)
			{
				Data =
				{
					{"Field", fieldName},
				}
			};
		}

		internal static DataBindingException DataReadingFailed(string dataSetName, Exception innerException)
		{
			return new DataBindingException(ErrorCodes.DataReadingFailed, $"Error reading data from '{dataSetName}' dataset.", dataSetName, innerException);
		}

		/// <summary>
		/// Code and dataset are stored in Data, so they travel with the exception wherever Data is
		/// kept, and the properties below read them from there.
		/// </summary>
		private DataBindingException(ErrorCodes errorCode, string message, string dataSetName, Exception innerException)
			: base(message, innerException)
		{
			Data["ErrorCode"] = errorCode;
			Data["DataSet"] = dataSetName;
		}

		/// <summary>
		/// Gets an error code.
		/// </summary>
		public ErrorCodes ErrorCode => (ErrorCodes)Data["ErrorCode"];

		/// <summary>
		/// Gets a dataset name.
		/// </summary>
		public string DataSet => Data["DataSet"] as string;

		/// <summary>
		/// Gets a field name. Applied if ErrorCode is <see cref="ErrorCodes.FieldDataReadingFailed"/>.
		/// </summary>
		public string Field => Data["Field"] as string;
	}
}
