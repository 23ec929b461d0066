/*
 * Maps each source page to exactly one output page of the same size, with no scaling, rotation or
 * offset. Size, orientation and layout lookups each call the supplied delegate with the page index
 * and read the paper size or landscape flag from its result. Page counts and target indices pass
 * through unchanged, and point translation uses the shared identity transform.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// One-to-one layout: each page is placed unscaled and unrotated at its own paper size, in
    /// inches.
    /// </summary>
    internal class PageInfoLayout : IPageLayoutMapper
    {
        protected readonly Func<int, DocumentModel.PaperInfo> GetPageInfo;
        public PageInfoLayout(Func<int, DocumentModel.PaperInfo> getPageInfo)
        {
            GetPageInfo = getPageInfo;
        }

        public int GetFullPageCount(int pageCount)
        {
            return pageCount;
        }

        public int GetRequiredPageCount(int pageCount)
        {
            return pageCount;
        }

        public Size GetPageSize(int pageIndex)
        {
            DocumentModel.PaperInfo paper = GetPageInfo(pageIndex);
            return paper.SizeIn;
        }

        public virtual Orientation GetPageOrientation(int pageIndex)
        {
            DocumentModel.PaperInfo paper = GetPageInfo(pageIndex);
            // Only the landscape flag decides; a paper without it is reported as Portrait.
            return paper.IsLandscape ? Orientation.Landscape : Orientation.Portrait;
        }

        public virtual IEnumerable<PageLayoutItem> GetPageLayout(int pageIndex)
        {
            DocumentModel.PaperInfo paper = GetPageInfo(pageIndex);
            // The page fills the whole paper rectangle starting at the origin.
            Rect paperRect = new Rect(new Point(0.0, 0.0), paper.SizeIn);
            // A rotate value of 0 keeps the page upright; derived layouts can override this method
            // to yield their own placements instead.
            yield return new PageLayoutItem(pageIndex, paper.SizeIn, paperRect, 0);
        }

        public int GetTargetPageIndex(int sourcePageIndex)
        {
            return sourcePageIndex;
        }

        public virtual IPointTransform GetTransform(int sourcePageIndex)
        {
            return IdentityTransform.Instance;
        }
    }
}
