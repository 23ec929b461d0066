/*
 * Supplies a help entity name and displays the help topic that matches an F1 keyword passed in as
 * a string.
 */
#nullable disable
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using WinIInvoker = GrapeCity.ActiveReports.Design.DdrDesigner.Win.Common.IInvoker;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IHelpTopicProvider
  {
    string HelpEntity { get; }

    void DisplayTopicFromF1Keyword(string helpKeyWord);
  }
}
