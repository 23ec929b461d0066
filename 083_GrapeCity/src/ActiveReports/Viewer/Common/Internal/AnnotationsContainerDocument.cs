using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// The document the viewer draws annotations over: the pages of a rendered page report (written from its callers:
	/// ReportDocumentModel.AnnotationsDocument through AnnotationsDocumentModel, ViewerModel.PagesBackColor reads a
	/// page's body colour through it). Pages, size and counts are the source document's.
	/// </summary>
	internal sealed class AnnotationsContainerDocument : BaseDocumentModelImpl
	{
		private readonly BaseDocumentModelImpl _source;

		public AnnotationsContainerDocument(BaseDocumentModelImpl source)
		{
			_source = source ?? throw new System.ArgumentNullException(nameof(source));
		}

		public override Size PaperSize => _source.PaperSize;

		public override int? PageCount
		{
			get => _source.PageCount;
			set => _source.PageCount = value;
		}

		public override int? TotalPageCount
		{
			get => _source.TotalPageCount;
			set => _source.TotalPageCount = value;
		}

		public override IPage GetPage(int pageIndex) => _source.GetPage(pageIndex);
	}
}
