/*
 * Renders a single report item off-screen. It hosts the item in a throwaway page report inside a
 * designer host and asks a caller-supplied callback to paint the item's designer to a bitmap,
 * which is then scaled into the preview size. The host's document is loaded lazily from the
 * default multi-section report the first time GetLoadedReport runs. Each Render makes the item the
 * only child of the first section's body, so renders for different items reuse the same report one
 * after another. The lock keeps two renders from working on the host at the same time.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base
{
    internal sealed class DesignerRendererCore : IRendererCore
    {
        /// <summary>
        /// Pixels left free on each side of the preview when the item's bitmap is fitted into it.
        /// </summary>
        private const int PreviewMargin = 5;
        private Win.Internal.DesignerHost2 _designerHost;
        private readonly object _renderLock = new ();

        public DesignerRendererCore(Win.Internal.DesignerHost2 designerHost)
        {
            _designerHost = designerHost;
        }

        public Bitmap Render(RenderOptions renderOptions)
        {
            lock (_renderLock)
            {
                if (_designerHost == null)
                {
                    return CreateEmptyBitmap();
                }
                var report = GetLoadedReport();

                var designer = (_designerHost.GetDesigner(_designerHost.RootComponent) as ReportDefinitionDesigner)!;
                designer.Width = 1000;
                designer.Height = 1000;

                var item = renderOptions.GetReportItemFunc();
                // The item is removed from the host before being added under its Name, so
                // rendering the same item a second time re-registers it instead of adding it
                // twice.
                _designerHost.DestroyComponent(item);
                _designerHost.Add((IComponent)item, item.Name);

                SetReportItemToReport(report, item);

                var itemDesigner = _designerHost.GetDesigner((IComponent)item);
                // The item's designer is initialized only after the item has been placed in the
                // report body.
                itemDesigner.Initialize((IComponent)item);

                Bitmap? itemBitmap = renderOptions.CreateBitmapFunc(itemDesigner);

                // A null from the callback yields the blank 100x100 bitmap instead of a scaled
                // preview.
                if (itemBitmap == null)
                {
                    return CreateEmptyBitmap();
                }

                return PreviewRenderer.Render(itemBitmap, renderOptions.PreviewSize, PreviewMargin);
            }
        }

        private Bitmap CreateEmptyBitmap()
        {
            return new Bitmap(100, 100);
        }

        internal PageReport GetLoadedReport()
        {

            var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            // The default document text is fetched on every call, but it is loaded only while the
            // host has no root component.
            var rdlxBase = designerCultureService!.GetDefaultReport(ReportType.CplMultiSection, string.Empty);

            if (_designerHost.RootComponent == null)
            {
                _designerHost.LoadDocument(new HostingDesignerLoader(null, Guid.NewGuid().ToString(), new MemoryStream(Encoding.ASCII.GetBytes(rdlxBase))));
            }

            var report = (_designerHost.RootComponent as PageReport)!;
            // Width and body height are reset on each call, giving a 12in by 17in page for the
            // item to lay out on.
            report.Report.Width = new Length("12in");
            report.Report.ReportSections.First().Body.Height = new Length("17in");
            return report;
        }

        private void SetReportItemToReport(PageReport report, ReportItem reportItem)
        {
            // Clearing the body first leaves exactly one item in the report: the one being
            // rendered now.
            var items = report.Report.ReportSections.First().Body.ReportItems;
            if (items.Any())
            {
                items.Clear();
            }
            items.Add(reportItem);
        }
    }
}
