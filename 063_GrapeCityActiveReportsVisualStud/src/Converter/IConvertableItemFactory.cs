using System.Text;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Builds convertible wrappers for each kind of project item; the mode chooses between a
    /// minimal update and a full update.
    /// </summary>
    public interface IConvertableItemFactory
    {
        /// <summary>
        /// Creates a Web.config type project item, which may require to change to inherit a new ActiveReports WebViewer.
        /// </summary>
        /// <param name="mode">MinAr6Update - simple transformation or Full - replace all namespaces to the new ones</param>
        /// <param name="item">Project Item that should be converted</param>
        /// <param name="encoding">Encoding that should be used to save file</param>
        /// <returns>An <see cref="IConvertableProjectItem"/> object</returns>
        IConvertableProjectItem CreateWebConfigFile(ProcessingMode mode, IProjectItemAdapter item, Encoding encoding);

        /// <summary>
        /// Creates a converter for ASPX type project item that contains ActiveReports WebViewer.
        /// </summary>
        /// <param name="mode">MinAr6Update - simple transformation or Full - replace all namespaces to the new ones</param>
        /// <param name="item">Project Item that should be converted</param>
        /// <param name="encoding">Encoding that should be used to save file</param>
        /// <returns>An <see cref="IConvertableProjectItem"/> object</returns>
        IConvertableProjectItem CreateWebFile(ProcessingMode mode, IProjectItemAdapter item, Encoding encoding);

        /// <summary>
        /// Creates a converter for code file-type report item. 
        /// </summary>
        /// <param name="mode">MinAr6Update - simple transformation or Full - replace all namespaces to the new ones</param>
        /// <param name="item">Project Item that should be converted</param>
        /// <param name="encoding">Encoding that should be used to save file</param>
        /// <returns>An <see cref="IConvertableProjectItem"/> object</returns>
        IConvertableProjectItem CreateCodeFile(ProcessingMode mode, IProjectItemAdapter item, IConverterUIService uiService, Encoding encoding);

        /// <summary>
        /// Creates an project management interface implementation that can be used to manipulate the selected
        /// project files (adding files to project, closing documents, etc.)
        /// </summary>
        /// <param name="project">An item which is used as the project management scope.</param>
        IReportProjectManagement CreateProjectManagement(IProjectAdapter project);
    }
}
