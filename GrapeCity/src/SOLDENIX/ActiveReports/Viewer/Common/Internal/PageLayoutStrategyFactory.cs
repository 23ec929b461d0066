/*
 * Chooses the page layout mapper for a document from the print options it holds, using the plain
 * per-page layout when no scaling, margin or rotation applies.
 */
using GrapeCity.ActiveReports.Printing;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using System;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class PageLayoutStrategyFactory
    {
        /// <summary>
        /// These fields must be set before calling GetPageLayoutStrategy, which throws when
        /// GetPageInfoFunction or PrintOptions is null.
        /// </summary>
        public Func<int, PaperInfo> GetPageInfoFunction;
        public PaperInfo PaperInfo;
        public PrintOptions PrintOptions;
        public bool IsBookletLoadInProgress;

        public IPageLayoutMapper GetPageLayoutStrategy(global::GrapeCity.Viewer.Common.Model.DocumentModel documentModel)
        {
            if (documentModel == null)
            {
                throw new ArgumentNullException(nameof(documentModel));
            }

            if (GetPageInfoFunction == null)
            {
                throw new Exception("GetPageInfoFunction is null.");
            }

            if (PrintOptions == null)
            {
                throw new Exception("PrintOptions is null.");
            }

            // && binds tighter than ||, so the null-instance document is enough on its own to pick
            // PageInfoLayout.
            if (PrintOptions.PageScaling == PageScaling.None &&
                !PrintOptions.IsMarginExist &&
                !PrintOptions.AutoRotate ||
                documentModel == global::GrapeCity.Viewer.Common.Model.DocumentModel.NullInstance
               )
            {
                return new PageInfoLayout(GetPageInfoFunction);
            }

            if (PrintOptions.PageScaling != PageScaling.Booklet)
            {
                return new MultiPageLayout(PrintOptions, PaperInfo, GetPageInfoFunction);
            }

            // While a booklet is loading, a facing-page layout is used; otherwise the booklet
            // layout gets the page count, or 0 when it is unknown.
            if (IsBookletLoadInProgress)
            {
                return new FacingPageLayout(PrintOptions, PaperInfo, GetPageInfoFunction);
            }

            return new BookletPageLayout(PrintOptions, PaperInfo, GetPageInfoFunction, documentModel.PageCount.GetValueOrDefault());
        }
    }
}
