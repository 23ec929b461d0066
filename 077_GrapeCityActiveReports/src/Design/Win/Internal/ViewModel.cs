/*
 * Declares a report wizard model that chains to a sub model. The sub model is itself an
 * IReportWizardModel, so models can be nested.
 */
#nullable disable
using System.Data.Common;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

  internal interface IChainedReportWizardModel : IReportWizardModel
  {
    /// <summary>
    /// This property is settable, so the sub model can be swapped after creation.
    /// </summary>
    IReportWizardModel SubModel { get; set; }
  }
}
