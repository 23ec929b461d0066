/*
 * Loads saved reports from streams. Data snapshots are checked for version and signature before
 * use, and RDF files are read into a SectionDocument. A helper replaces a document's built-in
 * default name with the file name.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{

    internal static class ReportLoader
    {
        public static ReportSnapshot LoadRdlSnapshot(Stream stream)
        {
            var snapshot = ReportSnapshot.Load(stream);

            // Snapshots newer than version 1 are refused before verification runs.
            if (snapshot.Version > 1)
                throw ViewerException.SnapshotHighVersion();

            // An exception from Verify is swallowed, so a throw and a false result both end in the
            // invalid-signature error.
            try
            {
                if(snapshot.Verify())
                    return snapshot;
            }
            catch
            {
                
            }

            throw ViewerException.InvalidSnapshotDigitalSignature();
        }

        public static SectionDocument LoadRdf(Stream stream, string reportName)
        {
            var doc = new SectionDocument();
            doc.Load(stream);
            return doc;
        }
    }

    internal static class DocumentNameExtensions
    {
        public static void SetNameIfDefault(this SectionDocument document, string fileName)
        {
            // For example, a document named "ActiveReports Document" loaded from "Invoice.rdf" is
            // renamed "Invoice".
            if (string.IsNullOrEmpty(document.Name) ||
                document.Name == "ActiveReports Document" ||
                document.Name == "ARNet Document")
            {
                document.Name = Path.GetFileNameWithoutExtension(fileName);
            }
        }
    }
}
