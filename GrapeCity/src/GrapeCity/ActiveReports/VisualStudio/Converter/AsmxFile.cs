/*
 * Handles a web-service file during project conversion: it takes the service file name from the
 * project's web.config (a default name is used if none is found) and deletes this item when its
 * string form contains that name.
 */
using System.Linq;
using System.Windows.Forms.Design;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class AsmxFile : WebFile
    {
        public AsmxFile(ProcessingMode processingMode, EnvDTE.ProjectItem item, IUIService uiService, System.Text.Encoding encodingToWrite)
            : base(processingMode, item, uiService, encodingToWrite)
        {
        }

        public override bool Modify(IConvertationContext context)
        {
            var serviceUri = "ActiveReports.ReportService.asmx";
            var webConfigItem = DTEHelper.GetProjectItem(ContainingProject.ProjectItems, "web.config");
            if (webConfigItem != null)
            {
                // Takes the accessPoint attribute of the first WebService element whose parent
                // element name contains the matched text; no web.config or no such element keeps
                // the default.
                var attr = XDocument.Load(webConfigItem.FileNames[0]).Descendants("WebService").Where(x => x.Parent.Name.LocalName.Contains("ActiveReports")).Select(x => x.Attribute("accessPoint")).FirstOrDefault();
                if (attr != null)
                {
                    // Keeps only the last path segment, e.g. "~/Services/Report.asmx" becomes
                    // "Report.asmx".
                    serviceUri = attr.Value.Split('/').Last();
                }
            }

            // The length check matters because an accessPoint ending in '/' yields an empty
            // segment, and every string contains the empty string.
            if (serviceUri.Length > 0 && ToString().Contains(serviceUri))
            {
                Delete();
            }

            return true;
        }
    }
}
