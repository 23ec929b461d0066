using System;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.AI.ReportFromImage;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;using GrapeCity.ActiveReports.Design.AI.ReportFromImage.Exceptions;namespace
GrapeCity.ActiveReports.Design.Win.Internal{internal static class OcrAnalyzerLoader{internal static
IOcrReportImageAnalyzer LoadAnalyzer(){IOcrReportImageAnalyzer analyzer=null;try{var locator=
AiProviderLocator.FromGlobalConfiguration();analyzer=locator?.GetService<IOcrReportImageAnalyzer>();}catch
(ReportFromImageException){}catch(Exception){}return analyzer;}}}
