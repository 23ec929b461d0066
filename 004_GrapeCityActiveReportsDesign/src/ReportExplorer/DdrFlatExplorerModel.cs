/*
 * Supplies the node images that the DdrExplorerModel base class reads for its explorer nodes,
 * taking each one from the FlatExplorerImages resources. All tree-building logic stays in the base
 * class. Every member here is a read-only property override that returns a resource image, so the
 * class holds no state of its own.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
	internal class DdrFlatExplorerModel : DdrExplorerModel
	{
		/// <summary>
		/// The owner control and the credentials cache service go straight to the base constructor,
		/// and no setup of its own is added.
		/// </summary>
		public DdrFlatExplorerModel(Control owner, CredentialsHelper.ICredentialsCacheService credentialsCacheService) : base(owner, credentialsCacheService)
		{
		}

		protected override Image ReportNodeImage
		{
			get { return FlatExplorerImages.NodeReport; }
		}

		protected override Image PageNodeImage
		{
			get { return FlatExplorerImages.NodeControl; }
		}

		protected override Image DocumentOutlineNodeImage
		{
			get { return FlatExplorerImages.NodeDocumentOutline; }
		}

		protected override Image DataSourcesNodeImage
		{
			get { return FlatExplorerImages.NodeDataSources; }
		}

		protected override Image ParametersNodeImage
		{
			get { return FlatExplorerImages.NodeParameter; }
		}

		protected override Image EmbededImagesNodeImage
		{
			get { return FlatExplorerImages.NodeEmbededImages; }
		}

		protected override Image EmbededImageNodeImage
		{
			get { return FlatExplorerImages.NodeEmbededImage; }
		}

		protected override Image EmbeddedStyleSheetsNodeImage
		{
			get { return FlatExplorerImages.NodeEmbeddedStyleSheets; }
		}

		protected override Image EmbeddedStyleSheetNodeImage
		{
			get { return FlatExplorerImages.NodeEmbeddedStyleSheet; }
		}

		protected override Image CommonValuesNodeImage
		{
			get { return FlatExplorerImages.NodeCommonValues; }
		}

		protected override Image DataSetNodeImage
		{
			get { return FlatExplorerImages.NodeDataSet; }
		}

		protected override Image DataSourceNodeImage
		{
			get { return FlatExplorerImages.NodeDataSource; }
		}

		/// <summary>
		/// The body, page header and page footer images are typed Bitmap rather than Image because
		/// the base properties they override use that type, so the resources returned for them must
		/// be bitmaps.
		/// </summary>
		protected override Bitmap BodyNodeImage
		{
			get { return FlatExplorerImages.NodeBody; }
		}

		protected override Bitmap PageHeaderNodeImage
		{
			get { return FlatExplorerImages.NodePageHeader; }
		}

		protected override Bitmap PageFooterNodeImage
		{
			get { return FlatExplorerImages.NodePageFooter; }
		}

		protected override Image FieldNodeImage
		{
			get { return FlatExplorerImages.NodeField; }
		}

		protected override Image SharedDataSourceNodeImage
		{
			get { return FlatExplorerImages.NodeSharedDataSource; }
		}

		protected override Image SharedDataSourceInvalidNodeImage
		{
			get { return FlatExplorerImages.NodeSharedDataSourceInvalid; }
		}
	}
}
