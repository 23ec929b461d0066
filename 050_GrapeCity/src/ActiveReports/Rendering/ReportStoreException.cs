using System;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// The exception that is thrown when database error occurred.
    /// </summary>
    [Serializable]
    public class ReportStoreException : Exception
    {
        /// <summary>
        /// Error code for ReportStoreException.
        /// </summary>
        public enum Errors
        {
            /// <summary>
            /// The library was not found.
            /// </summary>
            LibraryNotFound,

            /// <summary>
            /// The report part was not found.
            /// </summary>
            LibraryReportPartNotFound,

            /// <summary>
            /// The report item was not found.
            /// </summary>
            LibraryReportItemNotFound,

            /// <summary>
            /// The library reference was not found.
            /// </summary>
            LibraryReferenceNotFound
        }

        /// <summary>
        /// Property holding the error code.
        /// </summary>
        public Errors Code { get; }

        /// <summary>
        /// Private, so the public and internal factories are the only way to create an instance
        /// with a Code. Each factory also puts its arguments into Data.
        /// </summary>
        private ReportStoreException(Errors errorCode, string message) : base(message)
        {
            Code = errorCode;
        }

        /// <inheritdoc />
        protected ReportStoreException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
                
        }

        internal static ReportStoreException LibraryNotFound(string libraryPath)
        {
            var ex = new ReportStoreException(Errors.LibraryNotFound, "Library not found.");
            // The path goes into Data rather than the message, so the message text stays fixed and
            // callers read details by key.
            ex.Data.Add("Library", libraryPath);
            return ex;
        }
        internal static ReportStoreException LibraryReportPartNotFound(string reportPart)
        {
            var ex = new ReportStoreException(Errors.LibraryReportPartNotFound, "Report part not found.");
            ex.Data.Add("ReportPart", reportPart);
            return ex;
        }

        /// <summary>
        /// Returns an exception if the library report item is missing.
        /// </summary> 
        /// <param name="reportPartName">Report part name</param>
        /// <param name="reportItemName">Report item name</param>
        /// <returns>Exception if the library report item is missing.</returns>
        public static ReportStoreException LibraryReportItemNotFound(string reportPartName, string reportItemName)
        {
            // Both names are stored under separate Data keys, so a handler can tell which part and
            // which item were involved.
            var ex = new ReportStoreException(Errors.LibraryReportItemNotFound, "Report item for the report part was not found.");
            ex.Data.Add("ReportPart", reportPartName);
            ex.Data.Add("ReportItem", reportItemName);
            return ex;
        }

        /// <summary>
        /// Returns an exception if the library reference is invalid.
        /// </summary> 
        /// <param name="libraryName">Library name</param>
        /// <returns>Exception if the library reference is invalid.</returns>
        public static ReportStoreException InvalidLibraryReference(string libraryName)
        {
            // Reports the error code LibraryReferenceNotFound even though the factory and message
            // speak of an invalid reference.
            var ex = new ReportStoreException(Errors.LibraryReferenceNotFound, "Invalid library reference.");
            ex.Data.Add("Library", libraryName);
            return ex;
        }
    }
}
