/*
 * Copies a range of a section document's pages to the Windows clipboard as rich text and as
 * Unicode text. CopyToClipboard calls SetClipboard once for each format. SetClipboard gets the
 * matching export assembly from the ExportRTF or ExportText property, which loads it on first use.
 * It finds the exporter type by name through reflection, copies the requested pages into a new
 * document and has the exporter write that document into a memory stream. Both streams go into one
 * DataObject, which is then put on the clipboard.
 */
using System;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Document;
using System.Windows.Forms;
using System.Text;

namespace GrapeCity.ActiveReports.Win
{
    /// <summary>
    /// SectionDocumentExtension.
    /// </summary>
    public static class SectionDocumentExtension
    {
        /// <summary>
        /// Copies the given pages of the document to the clipboard as rich text and as text.
        /// </summary>
        public static void CopyToClipboard(this SectionDocument doc, int firstPageIndex, int count)
        {
            // Locking the document stops other code that locks the same instance from changing it
            // while its pages are read and cloned.
            lock (doc)
            {
                DataObject clipboard = new DataObject();
                // Each format gets its own stream in the same data object, and passing false to
                // SetData turns off automatic conversion to other formats.
                MemoryStream ms = SetClipboard(doc, ExportRTF, "GrapeCity.ActiveReports.Export.Word.Section.RtfExport", firstPageIndex, count);
                clipboard.SetData(DataFormats.Rtf, false, ms);
                ms = SetClipboard(doc, ExportText, "GrapeCity.ActiveReports.Export.Xml.Section.TextExport", firstPageIndex, count);
                clipboard.SetData(DataFormats.UnicodeText, false, ms);
                try
                {
                    // Passing true keeps the data on the clipboard after the application exits.
                    // Any exception is swallowed, so the method returns normally even when the
                    // clipboard cannot be written.
                    Clipboard.SetDataObject(clipboard, true);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns null if the assembly, the named type, a public Export(SectionDocument,
        /// MemoryStream) method or the instance is missing. Otherwise it returns the stream the
        /// exporter wrote, which may be empty when the export throws NotSupportedException.
        /// </summary>
        private static MemoryStream SetClipboard(SectionDocument doc, Assembly asmExport, string formatExport, int firstpage, int count)
        {
            if (null != asmExport)
            {
                Type t = asmExport.GetType(formatExport);
                if (null != t)
                {
                    MethodInfo mi = t.GetMethod("Export", new Type[] { typeof(SectionDocument), typeof(MemoryStream) });
                    if (null != mi)
                    {
                        Object exp = Activator.CreateInstance(t);
                        if (null != exp)
                        {

                            Object[] args = new Object[2];
                            MemoryStream imp = new MemoryStream();
                            // check if firstpage and count arguments are invalid
                            if (firstpage + count > doc.Pages.Count)
                                count = doc.Pages.Count - firstpage;

                            // The clamped range is cloned into a new document, so the exporter
                            // gets only those pages. For example, with 10 pages, firstpage 8 and
                            // count 5, the sum 13 is more than 10, so count becomes 2 and pages 8
                            // and 9 are cloned.
                            SectionDocument oneExp = new SectionDocument();
                            for (int i = firstpage; i < firstpage + count; ++i)
                            {
                                oneExp.Pages.Add((GrapeCity.ActiveReports.Document.Section.Page)doc.Pages[i].Clone());
                            }
                            oneExp.UserPreferences = doc.UserPreferences;
                            args[0] = oneExp;
                            args[1] = imp;
                            try
                            {
                                // EnableShapes and Encoding are set only when the exporter type
                                // has such properties, and Unicode matches the UnicodeText format
                                // the text stream is stored under.
                                PropertyInfo pi = t.GetProperty("EnableShapes");
                                if (pi != null)
                                {
                                    pi.SetValue(exp, true, null);
                                }
                                pi = t.GetProperty("Encoding");
                                if (pi != null)
                                {
                                    pi.SetValue(exp, Encoding.Unicode, null);
                                }
                                // Invoke wraps exceptions thrown inside Export in a
                                // TargetInvocationException, which is why the filter checks the
                                // inner exception. Other exceptions reach the caller.
                                mi.Invoke(exp, args);
                            }
                            catch (NotSupportedException)
                            { }
                            catch (TargetInvocationException e) when (e.InnerException is NotSupportedException)
                            { }
                            return imp;
                        }
                    }
                }
            }
            return null;
        }

        static Assembly _asmRTFExport;
        static Assembly _asmTextExport;

        static Assembly ExportRTF
        {
            get
            {
                // Assembly.Load throws if the assembly cannot be found, so a missing export
                // assembly ends in an exception, not a null result.
                if (null == _asmRTFExport)
                    _asmRTFExport =
                        Assembly.Load(GrapeCity.ActiveReports.Internal.AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Word"));
                return _asmRTFExport;
            }
        }
        static Assembly ExportText
        {
            get
            {
                if (null == _asmTextExport)
                    _asmTextExport =
                        Assembly.Load(GrapeCity.ActiveReports.Internal.AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Xml"));
                return _asmTextExport;
            }
        }
    }
}
