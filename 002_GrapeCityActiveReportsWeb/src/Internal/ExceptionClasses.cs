/*
 * Defines internal exception types, all derived from ApplicationException, for report lookup,
 * viewer and snapshot errors. ReportNotFoundException takes its message from resource strings,
 * formatted with the report name when one is given. SnapshotException can only be created through
 * its two static factories, each giving a fixed resource message.
 */
using System;

namespace GrapeCity.ActiveReports.Web.Internal
{
	internal class ReportNotFoundException : ApplicationException
	{
		public ReportNotFoundException()
            : base(Resources.ReportNotAvailableNoName)
		{
		}

        public ReportNotFoundException(string reportName)
            : base(string.Format(Resources.ReportNotAvailable, reportName))
		{
		}

		public ReportNotFoundException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
	
	internal class ViewerException : ApplicationException
	{
		/// <summary>
		/// Passes an empty message instead of leaving the base class to supply a default one.
		/// </summary>
		public ViewerException() : base("")
		{
		}

		public ViewerException(string message) : base(message)
		{
		}

		public ViewerException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	internal class ViewerOperationException : ApplicationException
	{
		public ViewerOperationException() : base("")
		{
		}

		public ViewerOperationException(string message) : base(message)
		{
		}

		public ViewerOperationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

    internal class SnapshotException : ApplicationException
    {
        /// <summary>
        /// Private, so every instance comes from one of the factory methods below.
        /// </summary>
        private SnapshotException(string message) : base(message)
        {
        }

        public static SnapshotException InvalidSnapshotDigitalSignature()
        {
            return new SnapshotException(Resources.InvalidSnapshotDigitalSignature);
        }

        public static SnapshotException SnapshotHighVersion()
        {
            return new SnapshotException(Resources.SnapshotHighVersion);
        }
    }
}
