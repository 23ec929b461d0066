/*
 * Reports failures while loading a shared data source. The two internal factories build an
 * instance with an error code, which also selects the message, and add one context entry to Data:
 * ElementName for a missing element, or SharedDataSource with the inner exception for a load
 * failure. The code is stored in Data as its enum name and parsed back by ErrorCode.
 */
namespace GrapeCity.ActiveReports.Rendering.Tools
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	/// <summary>
	/// Represents an exception thrown when loading shared data source failed.
	/// </summary>
	public sealed class SharedDataSourceLoadException : Exception
	{
		public SharedDataSourceLoadException.ErrorCodes ErrorCode
		{
			get
			{
				// Parses the name stored under the "ErrorCode" key by the private constructors.
				return (SharedDataSourceLoadException.ErrorCodes)Enum.Parse(typeof(SharedDataSourceLoadException.ErrorCodes), this.Data[(object)nameof(ErrorCode)].ToString());
			}
		}

		internal static SharedDataSourceLoadException MissingElement(string elementName)
		{
			var ex = new SharedDataSourceLoadException(SharedDataSourceLoadException.ErrorCodes.MissingElement);
			ex.Data["ElementName"] = elementName;
			return ex;
		}

		internal static SharedDataSourceLoadException CannotBeLoaded(string sharedDataSource, Exception ex)
		{
			var sex = new SharedDataSourceLoadException(SharedDataSourceLoadException.ErrorCodes.CanNotBeLoaded, ex);
			// The name is an empty string when the failure came from reading a stream, which has
			// no reference to report.
			sex.Data["SharedDataSource"] = sharedDataSource;
			return sex;
		}

		private static string GetMessage(SharedDataSourceLoadException.ErrorCodes ex)
		{
			switch (ex)
			{
				case SharedDataSourceLoadException.ErrorCodes.MissingElement:
					return "Missing requried XML element.";
				case SharedDataSourceLoadException.ErrorCodes.CanNotBeLoaded:
					return "Shared data source cannot be loaded.";
				// This covers any value outside the two defined codes.
				default:
					return "Error on loading data source.";
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SharedDataSourceLoadException()
		{
		}

		SharedDataSourceLoadException(SharedDataSourceLoadException.ErrorCodes ex)
			: base(GetMessage(ex))
		{
			// nameof yields the same "ErrorCode" key that the getter reads.
			this.Data[(object)nameof(ErrorCode)] = (object)ex.ToString();
		}

		SharedDataSourceLoadException(SharedDataSourceLoadException.ErrorCodes ex, Exception innerException)
			: base(GetMessage(ex), innerException)
		{
			this.Data[(object)nameof(ErrorCode)] = (object)ex.ToString();
		}

		protected SharedDataSourceLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public enum ErrorCodes
		{
			MissingElement,
			CanNotBeLoaded
		}
	}
}
