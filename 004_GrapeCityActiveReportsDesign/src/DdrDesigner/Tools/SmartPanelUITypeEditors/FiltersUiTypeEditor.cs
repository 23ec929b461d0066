/*
 * This generic editor only passes the EditFilters command id to the smart panel base. The type
 * argument sets which component type it edits, so one class can serve several model types.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    /// <summary>
    /// T is limited to IComponent implementations, which keeps the type argument usable as the base
    /// class's component type.
    /// </summary>
    internal class FiltersUiTypeEditor<T> : SmartPanelUiTypeEditor<T> where T : System.ComponentModel.IComponent
    {
        /// <summary>
        /// Create editor
        /// </summary>
        public FiltersUiTypeEditor() : base(DesignerCommandIds.EditFilters)
        {
        }
    }
}
