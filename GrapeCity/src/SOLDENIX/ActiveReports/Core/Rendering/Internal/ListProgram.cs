/*
 * Keeps a lazily built data-region program for a list's content, and rebuilds it only when a
 * different content is set.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using List = GrapeCity.ActiveReports.PageReportModel.List;
    internal class ListProgram : DataRegionProgram<List> {
        private bool contentProgramCreated;
        private IReportItemProgram<ReportItem> contentProgram;
        private Content listContent;

        /// <summary>
        /// SetListContent must be called first, otherwise this throws. The program is built on the
        /// first call after each content change and reused after that.
        /// </summary>
        public IReportItemProgram<ReportItem> GetContentProgram()
        {
            if (listContent == null)
                throw new ArgumentException("List content is not initialized");

            contentProgram = contentProgramCreated ? contentProgram : new DataRegionProgram<List>(RenderingContext, Definition, listContent);
            contentProgramCreated = true;
            return contentProgram;
        }

        public void SetListContent(Content d)
        {
            // Setting the same content again keeps the cached program; a different one marks it
            // for rebuilding.
            if (listContent == d) return;
            listContent = d;
            contentProgramCreated = false;
        }

        public ListProgram(IProgramServices services, List list, Content content)
            : base(services, list, content)
        {
        }
    }
}
