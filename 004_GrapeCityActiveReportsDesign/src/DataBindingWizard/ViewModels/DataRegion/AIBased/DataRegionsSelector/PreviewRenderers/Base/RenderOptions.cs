/*
 * Carries what DesignerRendererCore.Render needs: a callback supplying the item, a callback
 * painting its designer, and the target size.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel.Design;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base
{
    internal record RenderOptions(
      Func<ReportItem> GetReportItemFunc,
      Func<IDesigner, Bitmap> CreateBitmapFunc,
      Size PreviewSize);
}
