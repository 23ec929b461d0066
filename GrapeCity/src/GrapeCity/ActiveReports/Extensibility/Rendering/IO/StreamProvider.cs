/*
 * Abstract source of one primary output stream and any secondary streams, each created from a MIME
 * type and a suggested file extension.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.IO
{
    public abstract class StreamProvider
    {
        public abstract StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension);

        public abstract StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension);

        public abstract StreamInfo GetPrimaryStream();

        public abstract StreamInfo[] GetSecondaryStreams();

        /// <summary>
        /// Does nothing by default; derived classes may override it to respond to errors.
        /// </summary>
        public virtual void CleanUpOnError() {}
    }
}
