/*
 * Encoding parameter choices, Default or Quotes; Default is the first member, so an unset field of
 * this type holds it.
 */
using GrapeCity.ActiveReports.Design.Data.Validation.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Utils;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
  internal enum EncodingParameters
  {
    Default,
    Quotes
  }
}
