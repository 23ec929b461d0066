/*
 * Updates type names inside the embedded code of an XML report definition. Modify loads the file
 * into an XmlDocument, rewrites the text of "Code" elements through ProcessContent, and saves the
 * document to the same path with the constructor's encoding. ProcessContent renames two qualified
 * namespace prefixes by plain string replacement.
 */
using GrapeCity.ActiveReports.VisualStudio.Converter;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms.Design;
using System.Xml;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    class RdlxReport : IConvertableProjectItem
    {
        private readonly ProjectItem _projectItem;
        private readonly string _projectItemFileName;
        private readonly Encoding _encodingToWrite;
        public RdlxReport(ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
        {
            Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread();
            _projectItem = codeItem;
            _projectItemFileName = _projectItem.get_FileNames(0);
            _encodingToWrite = encodingToWrite;
        }

        public void Dispose()
        {
        }

        public string GetDisplayName() => _projectItemFileName;

        /// <summary>
        /// Unlike the package manifest converter, this item reports that it may be skipped.
        /// </summary>
        public bool CanBeSkipped => true;

        public Project ContainingProject
        {
            get
            {
                Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread();
                return _projectItem.ContainingProject;
            }
        }

        public string MainFile => _projectItemFileName;

        public System.Collections.Generic.IList<string> ChildFiles => new string[] { };

        public bool Modify(IConvertationContext context)
        {
            var doc = new XmlDocument();
            using (var fileStream = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var readerStream = ARReportConverter.CreateStreamReader(fileStream, null))
                {
                    doc.Load(readerStream);
                    
                    // Only the children of top-level nodes are examined, so a "Code" element
                    // nested deeper than directly under the root is left unchanged.
                    foreach (var rootChildNode in doc.ChildNodes)
                    {
                        var childNode = (XmlNode)rootChildNode;
                        foreach (XmlNode node in childNode.ChildNodes)
                        {
                            if (node.Name == "Code")
                            {
                                node.InnerText = ProcessContent(node.InnerText);
                            }
                        }
                    }

                }
            }
            var xmlFileName = _projectItemFileName;
            var xmlWriterSettings = new XmlWriterSettings();
            // Entitize writes carriage returns in text, and line breaks in attributes, as
            // character references, so they survive being saved and reloaded.
            xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;

            xmlWriterSettings.Encoding = _encodingToWrite;
            using (var xmlWriter = GrapeCity.ActiveReports.VisualStudio.Tools.XmlHelper.CreateXmlWriter(xmlFileName, xmlWriterSettings))
            {
                doc.Save(xmlWriter);
            }
            return true;
        }

        /// <summary>
        /// The two replacements share no prefix, so their order does not change the result.
        /// </summary>
        private string ProcessContent(string content)
        {
          // The trailing dot limits the change to qualified names, so
          // "CalroRenamics.Reports.ReportObjectModel.Field" becomes
          // "GrapeCity.ActiveReports.PageReportModel.Field". Matching is case-sensitive.
          return content.Replace("CalroRenamics.Reports.Expressions.Remote.GlobalDataTypes.", "GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.")
            .Replace("CalroRenamics.Reports.ReportObjectModel.", "GrapeCity.ActiveReports.PageReportModel.");
        } 
    }
}
