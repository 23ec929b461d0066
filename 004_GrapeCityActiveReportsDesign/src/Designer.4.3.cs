using CollectionStructures;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Drawing.Design;
using System.Resources;
using System.Xml.XPath;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Export.Word.Section;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
namespace GrapeCity.ActiveReports.Design
{
    using System.Linq;

    /// <summary>
    /// The ActiveReports designer control, a subclass of <see cref="UserControl"/>.
    /// </summary>
    [ToolboxItem(true), ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
    [LicenseProvider(typeof(DesignerLicenseProvider))]
    [LocalizedDescription("Desc_Designer")]
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        #region Public Methods
        /// <summary>
        /// Scales the size from the size defined in designer at 96DPI screen resolution to current screen resolution.
        /// </summary>
        /// <param name="size">The size to be scaled.</param>
        /// <returns>The size scaled for current screen resolution</returns>
        public Size ScaleSizeToDpi(Size size)
        {
            // Converts a size laid out at 96 DPI to the current screen DPI, for example 100x50 at
            // 96 DPI becomes 150x75 at 144 DPI.
            return size.ScaleToCurrentDpi();
        }

        /// <summary>
        /// Used to check whether this class is well licensed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool IsLicensed
        {
            get
            {
                // Editor-pane instances are checked by a separate checker from the standard
                // designer provider, both against the same stored license.
                return _isEditorPane ? EditorPaneLicenseChecker.IsLicensed(_license) : DesignerLicenseProvider.IsLicensed(_license);
            }
        }

        #endregion
    }
}
