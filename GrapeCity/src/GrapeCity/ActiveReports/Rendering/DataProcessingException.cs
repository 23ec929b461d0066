/*
 * Carries a data-processing error code and its argument in the exception's Data dictionary, and
 * builds the message from a resource template. The internal constructor formats the template and
 * stores both values, the static factories pick the code and template for each case, and ErrorCode
 * reads the stored code back out.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Rendering
{
	using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	[Serializable]
	public sealed class DataProcessingException : Exception
	{
		public enum ErrorCodes
		{
			DataProviderNotFound,
			DataProviderNotSpecified,
			SharedDataSourceNotLoaded,
			DataSourceNotFound
		}

		/// <summary>
		/// Parses the code name that the code-taking constructor stored as a string. The
		/// parameterless constructor stores no entry, so this property needs an instance made
		/// through a factory.
		/// </summary>
		public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), base.Data["ErrorCode"].ToString());

		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataProcessingException()
		{
		}

		/// <summary>
		/// The argument fills the template's placeholders. A null argument leaves the template
		/// unformatted and adds no "Argument" entry, so readers of Data must allow for its absence.
		/// </summary>
		internal DataProcessingException(ErrorCodes errorCode, string argument, string errorMessage)
			: base((argument != null) ? string.Format(errorMessage, argument) : errorMessage)
		{
			base.Data["ErrorCode"] = errorCode.ToString();
			if (argument != null)
			{
				base.Data["Argument"] = argument;
			}
		}

		private DataProcessingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public override string Message => base.Message;

		internal static DataProcessingException DataSourceNotFound(string dataSetName)
		{
			return new DataProcessingException(ErrorCodes.DataSourceNotFound, dataSetName, Resources.DataProviderNotFound);
		}

		public static DataProcessingException SharedDataSourceNotLoaded(string dsRef)
		{
			return new DataProcessingException(ErrorCodes.SharedDataSourceNotLoaded, dsRef, Resources.SharedDataSourceNotLoaded);
		}

		public static DataProcessingException DataProviderNotSpecified(string dataSetName)
		{
			return new DataProcessingException(ErrorCodes.DataProviderNotSpecified, dataSetName, Resources.DataProviderNotSpecified);
		}

		public static Exception DataProviderNotFound(string dataProviderName)
		{
			return new DataProcessingException(ErrorCodes.DataProviderNotFound, dataProviderName, Resources.DataProviderNotFound);
		}
	}
}
