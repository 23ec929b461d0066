/*
 * Copies a range of pages from a section document to the Windows clipboard as both RTF and Unicode
 * text. For each format an export assembly is loaded once and cached, the named export type is
 * created by reflection, and its Export(SectionDocument, MemoryStream) method runs on a new
 * document that holds clones of the chosen pages. When the export type or method can't be found,
 * that format gets no stream.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using DialogResult = System.Windows.Forms.DialogResult;
using System.ComponentModel;
using GrapeCity.ActiveReports.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Win.Printing;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Core.Extensibility.Rendering;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Win
{
    /// <summary>
    /// Provides extension methods for SectionDocument.
    /// </summary>
    public static class SectionDocumentExtension
    {
        #region Private fields

        /// <summary>
        /// Cached export assemblies stay null until their property is first read.
        /// </summary>
        private static Assembly _asmRTFExport;
        private static Assembly _asmTextExport;

        /// <summary>
        /// Loads the assembly on first access and returns the cached one afterwards.
        /// </summary>
        private static Assembly ExportRTF
        {
            get
            {
                if (null == _asmRTFExport)
                    _asmRTFExport = Assembly.Load(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Word"));
                return _asmRTFExport;
            }
        }

        private static Assembly ExportText
        {
            get
            {
                if (null == _asmTextExport)
                    _asmTextExport = Assembly.Load(AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Xml"));
                return _asmTextExport;
            }
        }

        #endregion Private fields

        #region Public Extensions

        /// <summary>
        /// Copies the specified pages of the document to the clipboard.
        /// </summary>
        /// <param name="doc">The document to copy pages from.</param>
        /// <param name="firstPageIndex">The index of the first page to copy.</param>
        /// <param name="count">The number of pages to copy.</param>
        public static void CopyToClipboard(this SectionDocument doc, int firstPageIndex, int count)
        {
            // Locking the document keeps other code that locks the same instance from running
            // during the page copy.
            lock (doc)
            {
                DataObject data = new DataObject();
                // The RTF stream comes first, then the text stream; either may be null when its
                // exporter can't be resolved.
                MemoryStream ms = SetClipboard(doc, ExportRTF, "GrapeCity.ActiveReports.Export.Word.Section.RtfExport", firstPageIndex, count);
                data.SetData(DataFormats.Rtf, false, ms);
                ms = SetClipboard(doc, ExportText, "GrapeCity.ActiveReports.Export.Xml.Section.TextExport", firstPageIndex, count);
                data.SetData(DataFormats.UnicodeText, false, ms);
                try
                {
                    // Passing true keeps the data on the clipboard after the application exits;
                    // failures such as a busy clipboard are swallowed.
                    Clipboard.SetDataObject(data, true);
                }
                catch(Exception)
                {
                }
            }
        }

        #endregion Public Extensions

        #region Private Method
        
        /// <summary>
        /// strType names the export class to find in asmExport; the result is the filled stream, or
        /// null if the type, method or instance is unavailable.
        /// </summary>
        private static MemoryStream SetClipboard(SectionDocument doc, Assembly asmExport, string strType, int firstPageIndex, int count)
        {
            if (null != asmExport)
            {
                Type type = asmExport.GetType(strType);
                if (null != type)
                {
                    MethodInfo info = type.GetMethod("Export", new Type[] { typeof(SectionDocument), typeof(MemoryStream) });
                    if (null != info)
                    {
                        object instanse = Activator.CreateInstance(type);

                        if (null != instanse)
                        {
                            object[] parameters = new object[2];
                            MemoryStream ms = new MemoryStream();
                            // Clamps the range to the document's end: with 10 pages,
                            // firstPageIndex 8 and count 5, count becomes 2, so pages 8 and 9 are
                            // copied.
                            if (firstPageIndex + count > doc.Pages.Count)
                                count = doc.Pages.Count - firstPageIndex;
                            SectionDocument docSelect = new SectionDocument();
                            for (int i = firstPageIndex; i < firstPageIndex + count; i++)
                                docSelect.Pages.Add((GrapeCity.ActiveReports.Document.Section.Page)doc.Pages[i].Clone());
                            // The same preferences object is shared, so the export sees the source
                            // document's settings.
                            docSelect.UserPreferences = doc.UserPreferences;
                            parameters[0] = docSelect;
                            parameters[1] = ms;

                            try
                            {
                                // EnableShapes and Encoding are set only when the export type has
                                // them, so either exporter works with this one path.
                                PropertyInfo pi = type.GetProperty("EnableShapes");
                                if (pi != null)
                                    pi.SetValue(instanse, true, null);

                                PropertyInfo pi2 = type.GetProperty("Encoding");
                                if (pi2 != null)
                                    pi2.SetValue(instanse, Encoding.Unicode, null);
                                // Reflection wraps exceptions thrown by Export in
                                // TargetInvocationException, which is why the filter below checks
                                // the inner exception.
                                info.Invoke(instanse, parameters);
                            }
                            catch (NotSupportedException)
                            {
                            }
                            catch (TargetInvocationException e) when (e.InnerException is NotSupportedException)
                            {
                            }

                            // The stream is returned even after a NotSupportedException, holding
                            // whatever was written.
                            return ms;
                        }
                    }
                }
            }
            // Null here reaches DataObject.SetData as the data for that format.
            return null;
        }
        #endregion
    }
}
