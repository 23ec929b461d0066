using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    /// <summary>
    /// Represents the data required to generate a preview of the definition.
    /// </summary>
    public class PreviewContext
    {
        /// <summary>
        /// The <see cref="IDesignerHost"/> provides a mechanism for the fundamental design component to access advanced design-time components.
        /// </summary>
        public IDesignerHost Host { get; }

        /// <summary>
        /// Only created inside this assembly. The host is stored as given, with no null check.
        /// </summary>
        internal PreviewContext(IDesignerHost host)
        {
            Host = host;
        }
    }
}
