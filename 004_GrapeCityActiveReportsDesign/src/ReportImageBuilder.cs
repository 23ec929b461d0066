using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;
namespace
GrapeCity.ActiveReports.Design.Win.Internal{internal static class ReportImageBuilder{public static
void Build(Report report,ReportFromImageOptions model,PageLayoutSettings pageSettings,NameCreationService2 nameCreationService){using
(var image=System.Drawing.Image.FromFile(model.ImagePath)){Build(report,model,pageSettings
,image,nameCreationService);}}internal static void Build(Report report,ReportFromImageOptions ocrSettings
,PageLayoutSettings pageSettings,System.Drawing.Image sourceImage,NameCreationService2 nameCreationService){void AddToReportBody
(ReportItem item){ReportLayoutHelper.AddReportItemToReportBody(report,item);}ocrSettings.
ReportFromImageResult.Pages.FirstOrDefault();var tableBuilder=new TableBuilder(sourceImage,pageSettings
,ocrSettings,nameCreationService);tableBuilder.BuildTables(AddToReportBody);var textBuilder=new ExternalTextBuilder(sourceImage,
pageSettings,ocrSettings,nameCreationService);textBuilder.BuilderExternalTextItems(AddToReportBody);var
figureBuilder=new FigureBuilder(report,sourceImage,pageSettings,ocrSettings,nameCreationService);figureBuilder.BuildFigures
(AddToReportBody);var barcodeBuilder=new BarcodePageBuilder(report,sourceImage,pageSettings,ocrSettings,nameCreationService
);barcodeBuilder.BuildBarcodes(AddToReportBody);if(ocrSettings.ReportFromImageResult.Warnings!=null){foreach
(var warning in ocrSettings.ReportFromImageResult.Warnings){}}}}}
