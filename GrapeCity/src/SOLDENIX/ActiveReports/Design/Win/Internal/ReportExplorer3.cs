/*
 * Gives the report explorer tree a flat image set and adds editing helpers. The derived class
 * keeps the ReportExplorer2 behaviour and only overrides the image properties, returning bitmaps
 * that are loaded once into static fields. It adds helpers that insert a new parameter or a new
 * calculated field under the matching root node, found by its RootTag. A further helper decides
 * which nodes may be deleted, and a public method forwards deletion to the base class.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class ReportExplorer3 : ReportExplorer2
{
    /// <summary>
    /// These are static, so every explorer instance shares one copy of each bitmap, read from the
    /// resource class when the type is first used.
    /// </summary>
    private static Bitmap nodeReport = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeReport;

    private static Bitmap nodeBody = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeBody;

    private static Bitmap nodePageHeader = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodePageHeader;

    private static Bitmap nodePageFooter = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodePageFooter;

    private static Bitmap nodeControl = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeControl;

    private static Bitmap nodeFields = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeFields;

    private static Bitmap nodeBoundFields = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeBoundFields;

    private static Bitmap nodeCalculatedFields = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeCalculatedFields;

    private static Bitmap nodeBoundField = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeBoundField;

    private static Bitmap nodeCalculatedField = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeCalculatedField;

    private static Bitmap nodeParameter = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeParameter;

    private static Bitmap nodeProperties = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeProperties;

    private static Bitmap nodeXmlDocument = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeXmlDocument;

    private static Bitmap nodeXmlAttribute = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeXmlAttribute;

    private static Bitmap nodeXmlNode = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeXmlNode;

    private static Bitmap nodeXmlArrow = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.FlatExplorerImages.NodeXmlArrow;

    /// <summary>
    /// Each override returns its flat bitmap in place of the image that ReportExplorer2 would
    /// otherwise supply for that node kind.
    /// </summary>
    protected override Bitmap CmdReportImage => nodeReport;

    protected override Bitmap CmdDetailImage => nodeBody;

    protected override Bitmap CmdPageHeaderImage => nodePageHeader;

    protected override Bitmap CmdPageFooterImage => nodePageFooter;

    protected override Bitmap CmdControlImage => nodeControl;

    protected override Bitmap CmdFieldsImage => nodeFields;

    protected override Bitmap CmdBoundFieldsImage => nodeBoundFields;

    protected override Bitmap CmdCalculatedFieldsImage => nodeCalculatedFields;

    protected override Bitmap CmdBoundFieldImage => nodeBoundField;

    protected override Bitmap CmdCalculatedFieldImage => nodeCalculatedField;

    /// <summary>
    /// The Parameters root and each single parameter use the same image.
    /// </summary>
    protected override Bitmap CmdParametersImage => nodeParameter;

    protected override Bitmap CmdParameterImage => nodeParameter;

    protected override Bitmap CmdPropertiesImage => nodeProperties;

    protected override Bitmap CmdXmlDocumentImage => nodeXmlDocument;

    protected override Bitmap CmdXmlAttributeImage => nodeXmlAttribute;

    protected override Bitmap CmdXmlNodeImage => nodeXmlNode;

    protected override Bitmap CmdXmlArrowImage => nodeXmlArrow;

    public ReportExplorer3(Control owner)
        : base(owner)
    {
    }

    public void AddNewParameter()
    {
        // Picks the root node whose Tag equals RootTag.Parameters and passes it to InsertItem.
        InsertItem(Roots.FirstOrDefault((ITreeViewItem item) => ReportExplorer2.RootTag.Parameters.Equals(item.Tag)));
    }

    public void AddNewCalculatedField()
    {
        // Calculated fields sit two levels down: first the root tagged Fields, then its child
        // tagged CalculatedFields, which is handed to InsertItem.
        InsertItem(Roots.FirstOrDefault((ITreeViewItem item) => ReportExplorer2.RootTag.Fields.Equals(item.Tag)).Children.FirstOrDefault((ITreeViewItem item) => ReportExplorer2.RootTag.CalculatedFields.Equals(item.Tag)));
    }

    public bool CanDelete(ITreeViewItem item)
    {
        // A node can be deleted in three cases. A report control can always be deleted. A
        // parameter can be deleted only when EnabledNodes includes Parameters. A field can be
        // deleted only when it is a direct child of the CalculatedFields node, so bound fields are
        // refused even though they are also Field objects.
        if (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.ARControl)) || (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)) && EnabledNodes.HasFlag(GrapeCity.ActiveReports.Design.ReportExplorerEnabledNodes.Parameters)) || (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.Data.Field)) && Roots.FirstOrDefault((ITreeViewItem root) => ReportExplorer2.RootTag.Fields.Equals(root.Tag)).Children.FirstOrDefault((ITreeViewItem child) => ReportExplorer2.RootTag.CalculatedFields.Equals(child.Tag)).Children.Contains(item)))
        {
            return true;
        }
        return false;
    }

    public void DeleteItem(ITreeViewItem item)
    {
        // Forwards to the base deletion without calling CanDelete itself, so this method does not
        // check whether the node may be removed.
        base.DeleteItem(item);
    }
}
