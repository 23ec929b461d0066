/*
 * Supplies the icons for the report explorer tree: each override hands the base explorer the
 * bitmap for one kind of node, and every one is taken from the flat explorer image resources. The
 * base class decides when a node of each kind is built and reads the matching property at that
 * point. This class adds no other behaviour, so changing an icon means changing only the resource
 * that its property returns.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Explorer UI controller for Ddr.
  /// </summary>
  internal class DdrExplorerModel : ReportExplorer2
  {
    /// <summary>
    /// The designer argument goes to the base explorer unchanged, and nothing else is set up here.
    /// </summary>
    public DdrExplorerModel(CredentialsCache2 designer) : base(designer)
    {
    }

    protected override Bitmap ReportNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeReport; }
    }

    protected override Bitmap PageNodeImage
    {
      // Page nodes show the same NodeControl resource that is used for controls.
      get { return Design.Resources.FlatExplorerImages.NodeControl; }
    }

    protected override Bitmap DocumentOutlineNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeDocumentOutline; }
    }

    protected override Bitmap DataSourcesNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeDataSources; }
    }

    protected override Bitmap ParametersNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeParameter; }
    }

    protected override Bitmap EmbededImagesNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeEmbededImages; }
    }

    /// <summary>
    /// This is kept separate from the embedded-images icon above, so a single image and its group
    /// can be drawn differently.
    /// </summary>
    protected override Bitmap EmbededImageNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeEmbededImage; }
    }

    protected override Bitmap EmbeddedStyleSheetsNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeEmbeddedStyleSheets; }
    }

    protected override Bitmap EmbeddedStyleSheetNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeEmbeddedStyleSheet; }
    }

    protected override Bitmap CommonValuesNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeCommonValues; }
    }

    protected override Bitmap DataSetNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeDataSet; }
    }

    protected override Bitmap DataSourceNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeDataSource; }
    }

    protected override Bitmap BodyNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeBody; }
    }

    protected override Bitmap PageHeaderNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodePageHeader; }
    }

    protected override Bitmap PageFooterNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodePageFooter; }
    }

    protected override Bitmap FieldNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeField; }
    }

    protected override Bitmap SharedDataSourceNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeSharedDataSource; }
    }

    /// <summary>
    /// This is a second shared data source icon, kept apart from the one above so that the two
    /// states can be drawn differently in the tree.
    /// </summary>
    protected override Bitmap SharedDataSourceInvalidNodeImage
    {
      get { return Design.Resources.FlatExplorerImages.NodeSharedDataSourceInvalid; }
    }
  }
}
